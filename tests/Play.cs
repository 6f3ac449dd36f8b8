// Test helper: starts the example's scenes afresh in this process, as the program does, and reads
// the game's state. The engine is one per process, so tests run one at a time.
using System.Reflection;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Resets the engine, the saved data (unless kept) and the game's statics, then starts the program.</summary>
    public static void Start(bool toMenu = true, bool keepData = false)
    {
        Host.Reset(!keepData);
        ResetStatics();
        Scenes.Start();
        if (toMenu) Host.RunSeconds(3f);
    }

    /// <summary>Puts every static of the game back to its start value, as a new process would have it.</summary>
    static void ResetStatics()
    {
        foreach (var type in typeof(Singleton).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition) continue;
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (type.TypeInitializer == null) continue;
            // ConstructorInfo.Invoke does not run a type initializer again once it has run: call it from IL.
            var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            rerun.Invoke(null, null);
        }
    }

    public static string Do(string line) => Program.Do(line);

    public static string Screens => Host.DescribeScreens();

    /// <summary>Taps a button and fails the test when no such button is open.</summary>
    public static void Tap(string button)
    {
        Assert.True(Host.Tap(button), "no button " + button + " in\n" + Screens);
        Host.RunSeconds(1.5f);
    }

    public static T Get<T>() where T : MonoBehaviour => Singleton.get<T>();
}
