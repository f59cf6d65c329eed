using System;

// A marshal delegate type the bindings of this assembly pass to JNINativeWrapper.CreateDelegate; the binding
// generator writes these into each binding assembly.
delegate bool _JniMarshal_PP_Z (IntPtr jnienv, IntPtr klass);
