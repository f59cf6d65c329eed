using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using OpenTK.Graphics.ES20;
using static System.Collections.Specialized.BitVector32;

namespace Common.Droid.GLRenderer
{
    /// <summary>
    /// While OpenGL objects can be deleted by non-GL thread, it can memory leak if it is done a lot with a timelag between deletion request and context cleanup. E.g. rendering in map tiles.
    /// </summary>
    class GLDisposeQueue
    {
        /// <summary>
        /// The bag accepts adds from any thread. Negative handles are dropped.
        /// </summary>
        class HandleList
        {
            private ConcurrentBag<int> Handles = new ConcurrentBag<int>();
            public int Count => Handles.Count;

            public void Add(int handle)
            {
                if (handle >= 0)
                   Handles.Add(handle);
            }

            public void AddRange(IEnumerable<int> handles)
            {
                foreach (var handle in handles) Add(handle);
            }

            public int[] ConsumeToArray()
            {
                var array = Handles.ToArray();
                // Handles added between ToArray and Clear are lost without being deleted.
                Handles.Clear();
                return array;
            }

            public void Clear()
            {
                Handles.Clear();
            }
        }

        private GLDisposeQueue() { }

        static readonly HandleList Textures = new HandleList();
        static readonly HandleList Buffers = new HandleList();
        static readonly HandleList Renderbuffers = new HandleList();

        static bool ContextLost = false;

        /// <summary>
        /// Thread-safe way to delete texture in CMD render context.
        /// </summary>
        /// <param name="handle"></param>
        public static void DeleteTextures(int handle)
        {
            Textures.Add(handle);
        }

        /// <summary>
        /// Thread-safe way to delete textures in CMD render context.
        /// </summary>
        /// <param name="handles"></param>
        public static void DeleteTextures(IEnumerable<int> handles)
        {
            Textures.AddRange(handles);
        }

        /// <summary>
        /// Thread-safe way to delete buffers in CMD render context.
        /// </summary>
        /// <param name="handles"></param>
        public static void DeleteBuffers(int handle)
        {
            Buffers.Add(handle);
        }

        /// <summary>
        /// Thread-safe way to delete buffers in CMD render context.
        /// </summary>
        /// <param name="handles"></param>
        public static void DeleteBuffers(IEnumerable<int> handles)
        {
            Buffers.AddRange(handles);
        }

        /// <summary>
        /// Thread-safe way to delete renderbuffers in CMD render context.
        /// </summary>
        /// <param name="handles"></param>
        public static void DeleteRenderbuffers(IEnumerable<int> handles)
        {
            Renderbuffers.AddRange(handles);
        }

        /// <summary>
        /// Thread-safe way to delete renderbuffers in CMD render context.
        /// </summary>
        /// <param name="handles"></param>
        public static void DeleteRenderbuffers(int handle)
        {
            Renderbuffers.Add(handle);
        }

        /// <summary>
        /// Deletes queued items. Must be run in GL render context.
        /// </summary>
        public static void Run()
        {
            // All deletion must happen on the GL thread, which is why the Delete methods only
            // enqueue.
            if (!Renderer.InGLContext) throw new Exception("Tried to execute GL commands while not in a GL render loop");

            // After a context loss the queued handles belong to the old context, so they are
            // discarded instead of deleted.
            if (ContextLost) // disposing probably wont work
            {
                Clear();
                ContextLost = false;
                return;
            }

            if (Textures.Count > 0)
            {
                // Count is read again after ConsumeToArray is evaluated. Arguments run left to
                // right, so Count is taken first and may lag behind concurrent adds.
                GL.DeleteTextures(Textures.Count, Textures.ConsumeToArray());
            }
            if (Buffers.Count > 0)
            {
                GL.DeleteBuffers(Buffers.Count, Buffers.ConsumeToArray());
            }
            if (Renderbuffers.Count > 0)
            {
                GL.DeleteRenderbuffers(Renderbuffers.Count, Renderbuffers.ConsumeToArray());
            }
        }

        public static void SetContextLost()
        {
            ContextLost = true;
        }

        private static void Clear()
        {
            Textures.Clear();
            Buffers.Clear();
            Renderbuffers.Clear();
        }
    }
}
