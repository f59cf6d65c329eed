/*
 * Debug bookkeeping for texture handles. Each registration stores the stack trace of the creating
 * call, deregistration removes it, and a final validation throws, listing the traces of handles
 * still registered. All three methods are Conditional, so calls to them are dropped at compile
 * time unless GL_TRACK_OBJECTS is defined where they are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Common.Droid.GLRenderer
{
    class GLObjectTracker
    {
        static Dictionary<int, StackTrace> Textures = new Dictionary<int, StackTrace>();

        [Conditional("GL_TRACK_OBJECTS")]
        public static void RegisterTexture(int texture_handle)
        {
            if (Textures.ContainsKey(texture_handle))
            {
                throw new Exception("Trying to register an already existing handle. The previous handle was created here: " + Textures[texture_handle].ToString());
            }
            // The trace captured here is what both the duplicate-handle error and
            // ValidateAllDisposed report.
            Textures.Add(texture_handle, new StackTrace());
        }

        [Conditional("GL_TRACK_OBJECTS")]
        public static void DeregisterTexture(int texture_handle)
        {
            if (!Textures.Remove(texture_handle))
            {
                throw new Exception("Tried to deregister a non-registered texture.");
            }
        }

        [Conditional("GL_TRACK_OBJECTS")]
        public static void ValidateAllDisposed()
        {
            if (Textures.Count == 0) return;
            StringBuilder sb = new StringBuilder();

            foreach (var trace in Textures.Values)
            {
                sb.Append("\n\n" + trace);
            }

            throw new Exception("Textures created the following places have not been disposed (deregisted):\n" + sb.ToString());
        }
    }
}
