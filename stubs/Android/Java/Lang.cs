// Stands in for Java.Lang.Object of the Android platform assembly (Mono.Android): the base of
// every Java-side object the app derives from (map-ready callbacks, dialog listeners).
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }
    }
}
