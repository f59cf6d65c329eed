/*
 * Sends file uploads to a remote service as named commands built with CommandBuilder. Each command
 * comes in two forms: a Begin method that hands it to BeginSendCommandBoxed with an error handler
 * and callback, and an Async method that awaits SendCommandXmlAsync. A file goes either whole
 * (Upload3) or in parts tied to a slot Guid with offset and total size (UploadPart, and
 * UploadPart2 with a checksum), and MultiPartCancelUpload names a slot and file to cancel.
 */
using System;
using BimServer.Rendering;
using BimServer.Model;
using RalsaRo.RPC;
using System.Xml.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using SQLite;

namespace Field.Services
{
    public class BinaryUploadClient : BaseClient
    {
        /// <summary>
        /// _version is protected, so a derived client can change it; NewCommand reads it on each
        /// call, so a change affects only commands built afterwards.
        /// </summary>
        protected int _version = 1;
        public BinaryUploadClient(string serviceurl) : base(serviceurl, "Mobile", false)
        {

        }

        #region Service methods


        /// <summary>
        /// Every command in this client is created here, so all of them share the version number in
        /// _version.
        /// </summary>
        protected CommandBuilder NewCommand(string name)
        {
            return new CommandBuilder(name, this._version);
        }

        public void BeginMultiPartCancelUpload(string slotGuid, string filename, Action<Exception, XElement> errorhandler, Action callback)
        {

            // errorhandler and callback are handed on unchanged to BeginSendCommandBoxed, which
            // decides when each runs; this method adds nothing around them.
            CommandBuilder cb = NewCommand("MultiPartCancelUpload")
                                    .AddArgumentSimple("slotGuid", slotGuid)
                                    .AddArgumentSimple("filename", filename);

            base.BeginSendCommandBoxed(cb, errorhandler, callback);
        }


        public void BeginUpload3(byte[] fileData, string filename, string slotGuid, string checksum, Action<Exception, XElement> errorhandler, Action callback)
        {

            // fileData goes in through AddArgument while strings and numbers use
            // AddArgumentSimple, a split that every command in this client keeps.
            CommandBuilder cb = NewCommand("Upload3")
                                    .AddArgument("fileData", fileData)
                                    .AddArgumentSimple("filename", filename)
                                    .AddArgumentSimple("slotGuid", slotGuid)
                                    .AddArgumentSimple("checksum", checksum);

            base.BeginSendCommandBoxed(cb, errorhandler, callback);
        }


        public void BeginUploadPart(byte[] fileData, string filename, string slotGuid, long offset, long totalsize, Action<Exception, XElement> errorhandler, Action callback)
        {

            // offset and totalsize are forwarded as given and the client keeps no state between
            // parts; a caller sending a 10,000-byte file in 4,096-byte parts would call three
            // times with offsets 0, 4096 and 8192, each repeating totalsize 10000, slotGuid and
            // filename.
            CommandBuilder cb = NewCommand("UploadPart")
                                    .AddArgument("fileData", fileData)
                                    .AddArgumentSimple("filename", filename)
                                    .AddArgumentSimple("slotGuid", slotGuid)
                                    .AddArgumentSimple("offset", offset)
                                    .AddArgumentSimple("totalsize", totalsize);

            base.BeginSendCommandBoxed(cb, errorhandler, callback);
        }


        public void BeginUploadPart2(byte[] fileData, string filename, string slotGuid, long offset, long totalsize, string checksum, Action<Exception, XElement> errorhandler, Action callback)
        {

            // UploadPart2 sends the same arguments as UploadPart plus a checksum, in the same
            // order; the checksum comes from the caller as a string.
            CommandBuilder cb = NewCommand("UploadPart2")
                                    .AddArgument("fileData", fileData)
                                    .AddArgumentSimple("filename", filename)
                                    .AddArgumentSimple("slotGuid", slotGuid)
                                    .AddArgumentSimple("offset", offset)
                                    .AddArgumentSimple("totalsize", totalsize)
                                    .AddArgumentSimple("checksum", checksum);

            base.BeginSendCommandBoxed(cb, errorhandler, callback);
        }

        public async Task MultiPartCancelUploadAsync(string slotGuid, string filename)
        {
            // The Async methods build the same commands as their Begin counterparts, but since no
            // handler is passed, any exception from SendCommandXmlAsync propagates to the caller's
            // await, and its result is not used.
            await this.SendCommandXmlAsync(NewCommand("MultiPartCancelUpload").AddArgumentSimple("slotGuid", slotGuid).AddArgumentSimple("filename", filename));
        }

        public async Task Upload3Async(byte[] fileData, string filename, string slotGuid, string checksum)
        {
            await this.SendCommandXmlAsync(NewCommand("Upload3").AddArgument("fileData", fileData).AddArgumentSimple("filename", filename).AddArgumentSimple("slotGuid", slotGuid).AddArgumentSimple("checksum", checksum));
        }

        public async Task UploadPartAsync(byte[] fileData, string filename, string slotGuid, long offset, long totalsize)
        {
            await this.SendCommandXmlAsync(NewCommand("UploadPart").AddArgument("fileData", fileData).AddArgumentSimple("filename", filename).AddArgumentSimple("slotGuid", slotGuid).AddArgumentSimple("offset", offset).AddArgumentSimple("totalsize", totalsize));
        }

        public async Task UploadPart2Async(byte[] fileData, string filename, string slotGuid, long offset, long totalsize, string checksum)
        {
            await this.SendCommandXmlAsync(NewCommand("UploadPart2").AddArgument("fileData", fileData).AddArgumentSimple("filename", filename).AddArgumentSimple("slotGuid", slotGuid).AddArgumentSimple("offset", offset).AddArgumentSimple("totalsize", totalsize).AddArgumentSimple("checksum", checksum));
        }

        #endregion
    }
}
