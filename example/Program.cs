// The CAD host's part and no more: loads Galbenix.ACADApplication.dll as the host loads a plug-in,
// calls Initialize(), runs each command name typed on the console through the method with that
// [CommandMethod] (raising the drawing's command events around it), and calls Terminate() at the
// end of input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

internal static class Program
{
    private static int Main()
    {
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        IExtensionApplication plugin;
        Dictionary<string, MethodInfo> commands;
        Dictionary<Type, object> instances = new Dictionary<Type, object>();
        try
        {
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Galbenix.ACADApplication.dll"));
            Type[] types = assembly.GetTypes();
            // The first type that implements IExtensionApplication becomes the plug-in. If there
            // is none, First throws, and the catch below reports a load failure with exit code 1.
            plugin = (IExtensionApplication)Activator.CreateInstance(types.First(t => typeof(IExtensionApplication).IsAssignableFrom(t)));
            // Registering the plug-in object makes commands declared on its own class run on this
            // same instance.
            instances[plugin.GetType()] = plugin;
            // Each public method with [CommandMethod] is keyed by its upper-cased global name. Two
            // commands with the same name make ToDictionary throw, which also fails the load.
            commands = types.SelectMany(t => t.GetMethods())
                .Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
                .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName.ToUpperInvariant());
            plugin.Initialize();
        }
        catch (System.Exception e)
        {
            Console.WriteLine("Loading the plug-in failed: " + Describe(e));
            return 1;
        }

        Console.WriteLine("Plug-in loaded. Commands: " + string.Join(", ", commands.Keys));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Upper-casing makes matching ignore case, so "mycmd" runs MYCMD.
            string name = line.Trim().ToUpperInvariant();
            MethodInfo command;
            if (name.Length == 0)
                continue;
            if (!commands.TryGetValue(name, out command))
            {
                Console.WriteLine("Unknown command: " + name);
                continue;
            }

            // CommandWillStart fires before the method runs, and exactly one of CommandEnded or
            // CommandFailed follows it.
            doc.OnCommandWillStart(name);
            try
            {
                object target = null;
                // Instance commands of other classes get one object per class, created on first
                // use and reused by later commands.
                if (!command.IsStatic && !instances.TryGetValue(command.DeclaringType, out target))
                    target = instances[command.DeclaringType] = Activator.CreateInstance(command.DeclaringType);
                command.Invoke(target, null);
                // An exception from the command skips this line, so CommandEnded and CommandFailed
                // never both fire.
                doc.OnCommandEnded(name);
            }
            catch (System.Exception e)
            {
                Console.WriteLine(name + " failed: " + Describe(e));
                doc.OnCommandFailed(name);
            }
        }

        // Reached only when input ends; a failed load returned earlier without calling Terminate.
        plugin.Terminate();
        return 0;
    }

    private static string Describe(System.Exception e)
    {
        // Invoke wraps the command's exception in a TargetInvocationException, so unwrapping
        // reports the real type and message.
        if (e is TargetInvocationException && e.InnerException != null)
            return Describe(e.InnerException);
        return e.GetType().Name + ": " + e.Message;
    }
}
