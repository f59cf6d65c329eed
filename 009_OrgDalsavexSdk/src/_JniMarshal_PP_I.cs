using System;

// A marshal delegate type the bindings of this assembly pass to JNINativeWrapper.CreateDelegate; the binding
// generator writes these into each binding assembly.
delegate int _JniMarshal_PP_I (IntPtr jnienv, IntPtr klass);
