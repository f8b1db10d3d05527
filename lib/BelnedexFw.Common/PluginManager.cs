using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BelnedexFw.Common
{
    /// <summary>
    /// Loads the plug-in assemblies of a folder and hands the program's named hook points to the
    /// plug-ins in them.
    /// A plug-in is a public, non-abstract class whose name ends in "Plugin" and that has a public
    /// parameterless constructor. A hook is a public instance method of a plug-in named after the
    /// hook point; it takes the call's arguments as one object[] (so it can write results back
    /// into it), or no parameter at all.
    /// </summary>
    public class PluginManager
    {
        /// <summary>The program's one plug-in manager.</summary>
        public static PluginManager Current { get; } = new PluginManager();

        private readonly List<object> plugins = new List<object>();

        /// <summary>
        /// Loads every assembly of the folder (searchPattern, "*.dll" when null) and creates its
        /// plug-ins. A missing folder means no plug-ins.
        /// </summary>
        public void LoadPluginAssemblyInDirectory(string directoryPath, string searchPattern)
        {
            if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(directoryPath, searchPattern ?? "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    // A native library beside the plug-ins is no plug-in.
                    continue;
                }
                foreach (Type type in assembly.GetExportedTypes())
                {
                    if (type.IsClass && !type.IsAbstract && type.Name.EndsWith("Plugin", StringComparison.Ordinal)
                        && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        plugins.Add(Activator.CreateInstance(type));
                    }
                }
            }
        }

        /// <summary>Hook point "OnStartup": the program is starting.</summary>
        public void CallOnStartup(object args)
        {
            CallMethod("OnStartup", args);
        }

        /// <summary>Hook point "OnStartuped": the program has started.</summary>
        public void CallOnStartuped(object args)
        {
            CallMethod("OnStartuped", args);
        }

        /// <summary>Calls the hook of every plug-in that has one.</summary>
        public void CallMethod(string name, params object[] args)
        {
            foreach (var hook in FindHooks(name))
            {
                Invoke(hook.Item1, hook.Item2, args);
            }
        }

        /// <summary>
        /// Asks the plug-ins whether the program may go on at the hook point: false as soon as one
        /// hook answers false, true when all answer true or none handles the point.
        /// </summary>
        public bool CallCanExecute(string name, params object[] args)
        {
            foreach (var hook in FindHooks(name))
            {
                if (Invoke(hook.Item1, hook.Item2, args) is bool result && !result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// CallCanExecute for the hook point of a program method: "Can" + the declaring class's
        /// name + "_" + the method's name, e.g. "CanRoomElementGrid_SetItemValue".
        /// </summary>
        public bool CallCanExecute(MethodBase method, params object[] args)
        {
            return CallCanExecute("Can" + method.DeclaringType.Name + "_" + method.Name, args);
        }

        private IEnumerable<Tuple<object, MethodInfo>> FindHooks(string name)
        {
            foreach (object plugin in plugins.ToArray())
            {
                MethodInfo method = plugin.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance);
                if (method != null)
                {
                    yield return Tuple.Create(plugin, method);
                }
            }
        }

        private static object Invoke(object plugin, MethodInfo method, object[] args)
        {
            object[] parameters = method.GetParameters().Length == 0 ? null : new object[] { args ?? new object[0] };
            try
            {
                return method.Invoke(plugin, parameters);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
