using System;

// A marshal delegate type the bindings of this assembly pass to JNINativeWrapper.CreateDelegate; the binding
// generator writes these into each binding assembly.
delegate void _JniMarshal_PP_V (IntPtr jnienv, IntPtr klass);
