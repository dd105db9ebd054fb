// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass: there is no Java here, so every use throws.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every constructor and call throws NotSupportedException; on Android, Unity would reach the
    /// real Java object instead.
    /// </summary>
    public class AndroidJavaObject
    {
        internal AndroidJavaObject(string className)
        {
            throw NoJava(className);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw NoJava(methodName);
        }

        internal static NotSupportedException NoJava(string what)
        {
            return new NotSupportedException("There is no Java here (" + what + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NoJava(fieldName);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            throw NoJava(methodName);
        }
    }
}
