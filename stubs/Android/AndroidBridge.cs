// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy,
// AndroidJavaRunnable, AndroidJNI, jvalue). There is no Java VM here: each Java class that the game
// names is a small C# class marked [JavaClass] (stubs/Android), reached by reflection with the Java
// method and field names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Names the Java class that a C# stand-in class plays.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class JavaClassAttribute : Attribute
    {
        public JavaClassAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message)
        {
        }
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type javaType;
        internal readonly object instance;

        /// <summary>
        /// Unity releases the Java reference here; with no Java VM there is none to release.
        /// </summary>
        public void Dispose()
        {
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            javaType = JavaClasses.Find(className);
            instance = JavaClasses.Construct(javaType, args);
        }

        internal AndroidJavaObject(Type javaType, object instance)
        {
            this.javaType = javaType;
            this.instance = instance;
        }

        /// <summary>
        /// Wraps an object of a Java stand-in, as the bridge hands Java objects to C#.
        /// </summary>
        internal static AndroidJavaObject Wrap(object instance)
        {
            return instance == null ? null : new AndroidJavaObject(instance.GetType(), instance);
        }

        public void Call(string methodName, params object[] args)
        {
            JavaClasses.Invoke(javaType, instance, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return JavaClasses.Convert<T>(JavaClasses.Invoke(javaType, instance, methodName, args));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            JavaClasses.Invoke(javaType, null, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return JavaClasses.Convert<T>(JavaClasses.Invoke(javaType, null, methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            return JavaClasses.Convert<T>(JavaClasses.GetField(javaType, instance, fieldName));
        }

        public T GetStatic<T>(string fieldName)
        {
            return JavaClasses.Convert<T>(JavaClasses.GetField(javaType, null, fieldName));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaClasses.Find(className), null)
        {
        }
    }

    /// <summary>
    /// A C# object that Java calls through an interface: a call reaches the C# method of the same
    /// name.
    /// </summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new AndroidJavaException("No such proxy method: " + javaInterface + "." + methodName);
            }
            object[] callArgs = args.Select(a => a is AndroidJavaObject || a == null || a is string || a.GetType().IsPrimitive ? a : AndroidJavaObject.Wrap(a)).ToArray();
            object result;
            try
            {
                result = method.Invoke(this, callArgs);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return result == null ? null : AndroidJavaObject.Wrap(result);
        }
    }

    /// <summary>
    /// Only the object member l is here. Unity's jvalue also carries z, b, c, s, i, j, f and d for
    /// primitive arguments, so only object handles reach CallStaticVoidMethod.
    /// </summary>
    public struct jvalue
    {
        public IntPtr l;
    }

    /// <summary>
    /// Raw JNI over the same stand-in classes: references are handles into a table.
    /// </summary>
    public static class AndroidJNI
    {
        static readonly Dictionary<IntPtr, object> references = new Dictionary<IntPtr, object>();
        static long nextReference = 1;

        static IntPtr add(object value)
        {
            IntPtr handle = new IntPtr(nextReference++);
            references[handle] = value;
            return handle;
        }

        static object get(IntPtr handle)
        {
            return handle == IntPtr.Zero ? null : references[handle];
        }

        public static IntPtr FindClass(string name)
        {
            return add(JavaClasses.Find(name.Replace('/', '.')));
        }

        /// <summary>
        /// The class and signature are ignored, unlike JNI, where the signature picks one field.
        /// The handle holds only the name, which GetStaticObjectField looks up on the class.
        /// </summary>
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig)
        {
            return add(name);
        }

        /// <summary>
        /// The signature does not choose the method here either. CallStaticVoidMethod takes the
        /// first public static method of this name whose parameters fit the arguments.
        /// </summary>
        public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig)
        {
            return add(name);
        }

        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID)
        {
            return add(JavaClasses.GetField((Type)get(clazz), null, (string)get(fieldID)));
        }

        public static IntPtr NewObjectArray(int size, IntPtr clazz, IntPtr obj)
        {
            object[] array = new object[size];
            for (int i = 0; i < size; i++)
            {
                array[i] = get(obj);
            }
            return add(array);
        }

        public static void SetObjectArrayElement(IntPtr array, int index, IntPtr obj)
        {
            ((object[])get(array))[index] = get(obj);
        }

        public static IntPtr NewStringUTF(string bytes)
        {
            return add(bytes);
        }

        public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args)
        {
            JavaClasses.Invoke((Type)get(clazz), null, (string)get(methodID), args.Select(a => get(a.l)).ToArray());
        }
    }

    static class JavaClasses
    {
        static Dictionary<string, Type> classes;

        internal static Type Find(string name)
        {
            if (classes == null)
            {
                classes = typeof(JavaClasses).Assembly.GetTypes()
                    .Where(t => t.GetCustomAttribute<JavaClassAttribute>() != null)
                    .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().Name, t => t);
            }
            Type type;
            if (!classes.TryGetValue(name, out type))
            {
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
            }
            return type;
        }

        static object[] unwrap(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();
        }

        static bool fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type p = parameters[i].ParameterType;
                if (args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i]) && !(p.IsPrimitive && args[i].GetType().IsPrimitive))
                {
                    return false;
                }
            }
            return true;
        }

        static object[] convertArgs(ParameterInfo[] parameters, object[] args)
        {
            return args.Select((a, i) => a != null && parameters[i].ParameterType.IsPrimitive && a.GetType() != parameters[i].ParameterType
                ? System.Convert.ChangeType(a, parameters[i].ParameterType) : a).ToArray();
        }

        internal static object Construct(Type type, object[] args)
        {
            args = unwrap(args);
            ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => fits(c.GetParameters(), args));
            if (ctor == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + type.Name);
            }
            return ctor.Invoke(convertArgs(ctor.GetParameters(), args));
        }

        internal static object Invoke(Type type, object instance, string methodName, object[] args)
        {
            args = unwrap(args);
            BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && fits(m.GetParameters(), args));
            if (method == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + type.Name + "." + methodName);
            }
            try
            {
                return method.Invoke(instance, convertArgs(method.GetParameters(), args));
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        internal static object GetField(Type type, object instance, string fieldName)
        {
            BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo field = type.GetField(fieldName, flags);
            if (field != null)
            {
                return field.GetValue(instance);
            }
            // With no field of that name, a C# property is read instead, whereas Unity's Get reads
            // only Java fields.
            PropertyInfo property = type.GetProperty(fieldName, flags);
            if (property == null)
            {
                throw new AndroidJavaException("java.lang.NoSuchFieldError: " + type.Name + "." + fieldName);
            }
            return property.GetValue(instance);
        }

        internal static T Convert<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)(value as AndroidJavaObject ?? AndroidJavaObject.Wrap(value));
            }
            return (T)value;
        }
    }
}
