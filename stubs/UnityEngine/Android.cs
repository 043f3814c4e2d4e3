// Stand-in for Unity's Android Java bridge (AndroidJavaClass/Object/Proxy), routed by reflection to C# classes marked [JavaClass("java.Name")]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Marks the C# class that plays the Java class of this name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();

        readonly string className;
        readonly Type type;
        readonly object target;

        public AndroidJavaObject(string className, params object[] args) : this(className, false)
        {
            if (type == null) return;
            args ??= new object[0];
            var ctor = type.GetConstructors(BindingFlags.Instance | Any).FirstOrDefault(c => Fits(c.GetParameters(), args));
            if (ctor == null)
                Debug.LogWarning("No constructor of " + className + " takes " + args.Length + " such arguments");
            else
                target = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        AndroidJavaObject(object target, Type type)
        {
            this.target = target;
            this.type = type;
            className = type.GetCustomAttribute<JavaClassAttribute>()?.Name ?? type.FullName;
        }

        internal static AndroidJavaObject Wrap(object target) => target == null ? null : target as AndroidJavaObject ?? new AndroidJavaObject(target, target.GetType());

        private protected AndroidJavaObject(string className, bool isClass)
        {
            this.className = className;
            type = Find(className);
            if (type == null) Debug.LogWarning("No stand-in for the Java class " + className);
        }

        public void Call(string methodName, params object[] args) => Run(methodName, args, false);
        public void CallStatic(string methodName, params object[] args) => Run(methodName, args, true);

        /// <summary>
        /// Releases nothing in this stub, whereas Unity's Dispose frees the underlying Java
        /// reference.
        /// </summary>
        public void Dispose() { }

        object Run(string methodName, object[] args, bool isStatic)
        {
            args ??= new object[0];
            if (type == null || !isStatic && target == null) return null;
            var m = type.GetMethods((isStatic ? BindingFlags.Static : BindingFlags.Instance) | Any)
                .FirstOrDefault(x => x.Name == methodName && Fits(x.GetParameters(), args));
            // Unity throws an AndroidJavaException when no method matches. Here a missing match
            // only logs a warning and the call does nothing.
            if (m == null)
            {
                Debug.LogWarning("No method " + methodName + " with " + args.Length + " such arguments in " + className);
                return null;
            }
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static bool Fits(ParameterInfo[] ps, object[] args) =>
            ps.Length == args.Length && ps.Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok);

        // Looks through the loaded assemblies that can see this one.
        static Type Find(string name)
        {
            if (classes.TryGetValue(name, out var found)) return found;
            var self = typeof(JavaClassAttribute).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != self && !a.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name)) continue;
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                found = types.FirstOrDefault(t => t.GetCustomAttribute<JavaClassAttribute>()?.Name == name);
                if (found != null) return classes[name] = found;
            }
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    /// <summary>
    /// The Java side calls the C# method of the same name (private ones too) through Invoke.
    /// </summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args ??= new object[0];
            for (var t = GetType(); t != typeof(AndroidJavaProxy); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && AndroidJavaObject.Fits(x.GetParameters(), args));
                if (m == null) continue;
                return AndroidJavaObject.Wrap(m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null));
            }
            // Unity's proxy throws when no method of the name and arguments exists. This stub logs
            // a warning and answers null.
            Debug.LogWarning("No such proxy method: " + javaInterface + "." + methodName);
            return null;
        }
    }
}
