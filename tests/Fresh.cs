using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test body in a new copy of the game, the engine stand-in and the host, as a new launch
/// of the app: every static starts anew. The body must capture nothing.
/// </summary>
static class Fresh
{
    class Launch : AssemblyLoadContext
    {
        static readonly string[] own = { "Game", "Stubs", "Host", "Game.Tests" };

        protected override Assembly Load(AssemblyName name)
        {
            return Array.IndexOf(own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
        }
    }

    public static void Run(Action body)
    {
        MethodInfo method = body.Method;
        Assembly tests = new Launch().LoadFromAssemblyName(typeof(Fresh).Assembly.GetName());
        Type type = tests.GetType(method.DeclaringType.FullName, true);
        MethodInfo copy = type.GetMethod(method.Name, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        object target = copy.IsStatic ? null : type.GetField("<>9", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
        try
        {
            copy.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
