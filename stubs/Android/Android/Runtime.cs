// Stands in for Android.Runtime from Mono.Android; the files only import the namespace.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
}
