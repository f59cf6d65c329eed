using System;

// A marshal delegate type the bindings of this assembly pass to JNINativeWrapper.CreateDelegate; the binding
// generator writes these into each binding assembly.
delegate IntPtr _JniMarshal_PPL_L (IntPtr jnienv, IntPtr klass, IntPtr p0);
