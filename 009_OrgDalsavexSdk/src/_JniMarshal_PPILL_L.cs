using System;

// A marshal delegate type the bindings of this assembly pass to JNINativeWrapper.CreateDelegate; the binding
// generator writes these into each binding assembly.
delegate IntPtr _JniMarshal_PPILL_L (IntPtr jnienv, IntPtr klass, int p0, IntPtr p1, IntPtr p2);
