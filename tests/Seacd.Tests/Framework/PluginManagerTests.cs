using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using BelnedexFw.Common;
using Xunit;

namespace Seacd.Tests.Framework
{
    /// <summary>
    /// The plug-in folder beside the program: Root loads it at start-up, App calls OnStartup and
    /// OnStartuped, and the grids and tables ask the plug-ins before they change anything.
    /// </summary>
    public class PluginManagerTests : IDisposable
    {
        private readonly string pluginDir = Path.Combine(Path.GetTempPath(), "SeacdPluginTest_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try
            {
                Directory.Delete(pluginDir, true);
            }
            catch (IOException)
            {
                // The loaded plug-in assembly stays locked on some systems.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        [Fact]
        public void StartUp_FindsThePluginInTheFolderAndCallsItsStartupHooks()
        {
            var calls = EmitPlugin(pluginDir);
            // A native library beside the plug-ins is passed over.
            File.WriteAllBytes(Path.Combine(pluginDir, "native.dll"), new byte[] { 0x4d, 0x5a, 0, 0 });
            var manager = new PluginManager();

            manager.LoadPluginAssemblyInDirectory(pluginDir, null);
            manager.CallOnStartup(null);
            manager.CallOnStartuped(null);

            Assert.Equal("OnStartup;OnStartuped;", calls.GetValue(null));
        }

        [Fact]
        public void CallCanExecute_AHookThatRefusesStopsTheEditAndCanHandBackAResult()
        {
            EmitPlugin(pluginDir);
            var manager = new PluginManager();
            manager.LoadPluginAssemblyInDirectory(pluginDir, null);

            // RoomElementGrid.SetItemValue passes { grid, row, col, value, handled }; the plug-in
            // sets the handled flag (args[4]) that the program then returns.
            object[] args = { this, 1, 2, "x", false };
            bool canGoOn = manager.CallCanExecute(typeof(RoomElementGrid).GetMethod(nameof(RoomElementGrid.SetItemValue)), args);

            Assert.False(canGoOn);
            Assert.Equal(true, args[4]);
            // A hook point no plug-in handles lets the program go on.
            Assert.True(manager.CallCanExecute("CanRoomElementGrid_SetItemValue_RoomDelete", this, 1));
        }

        [Fact]
        public void ApplianceGridColumn_IsShownWhenAPluginShowsIt()
        {
            // The ventilation appliance grid asks the plug-ins, through the program's plug-in
            // manager, whether a column is shown: here only column 1 is.
            EmitColumnPlugin(pluginDir);
            PluginManager.Current.LoadPluginAssemblyInDirectory(pluginDir, null);
            var visibility = new Belnedex.Seacd.ViewModel.VSelectionApplianceGridViewModel.VSelectionApplianceGridColumnVisibility();

            Assert.False(visibility.IsVisible(0));
            Assert.True(visibility.IsVisible(1));
        }

        [Fact]
        public void NoPluginFolder_EverythingMayGoOn()
        {
            var manager = new PluginManager();

            manager.LoadPluginAssemblyInDirectory(pluginDir, null);
            manager.CallOnStartup(null);

            Assert.True(manager.CallCanExecute("IsNoCalculationDeserializing"));
        }

        /// <summary>Named like the program's grid, whose hook point is "CanRoomElementGrid_SetItemValue".</summary>
        private class RoomElementGrid
        {
            public bool SetItemValue(int row, int col, object value) => true;
        }

        /// <summary>
        /// Writes a plug-in assembly into dir whose only hook, CanVSelectionApplianceGridColumnVisibility_IsVisible,
        /// answers false and sets the "shown" slot (args[2]) for column 1.
        /// </summary>
        private static void EmitColumnPlugin(string dir)
        {
            Directory.CreateDirectory(dir);
            string name = "SeacdTestColumnPlugin" + Guid.NewGuid().ToString("N");
            var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            var module = assemblyBuilder.DefineDynamicModule(name, name + ".dll");
            var type = module.DefineType("Test.ColumnPlugin", TypeAttributes.Public | TypeAttributes.Class);
            var il = type.DefineMethod("CanVSelectionApplianceGridColumnVisibility_IsVisible", MethodAttributes.Public, typeof(bool), new[] { typeof(object[]) }).GetILGenerator();
            var answer = il.DefineLabel();
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldc_I4_1);
            il.Emit(OpCodes.Ldelem_Ref);
            il.Emit(OpCodes.Unbox_Any, typeof(int));
            il.Emit(OpCodes.Ldc_I4_1);
            il.Emit(OpCodes.Bne_Un_S, answer);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldc_I4_2);
            il.Emit(OpCodes.Ldc_I4_1);
            il.Emit(OpCodes.Box, typeof(bool));
            il.Emit(OpCodes.Stelem_Ref);
            il.MarkLabel(answer);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ret);
            type.DefineDefaultConstructor(MethodAttributes.Public);
            type.CreateType();
            assemblyBuilder.Save(name + ".dll");
        }

        /// <summary>
        /// Writes a plug-in assembly into dir: class Test.RecordingPlugin with OnStartup and
        /// OnStartuped (each appends its name to the static field Calls) and
        /// CanRoomElementGrid_SetItemValue (sets args[4] = true and answers false), beside a class
        /// Test.Helper that is no plug-in. Returns the Calls field of the loaded type.
        /// </summary>
        private static FieldInfo EmitPlugin(string dir)
        {
            Directory.CreateDirectory(dir);
            string name = "SeacdTestPlugin" + Guid.NewGuid().ToString("N");
            var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, dir);
            var module = assemblyBuilder.DefineDynamicModule(name, name + ".dll");

            var type = module.DefineType("Test.RecordingPlugin", TypeAttributes.Public | TypeAttributes.Class);
            var calls = type.DefineField("Calls", typeof(string), FieldAttributes.Public | FieldAttributes.Static);
            var concat = typeof(string).GetMethod(nameof(string.Concat), new[] { typeof(string), typeof(string) });
            foreach (var hook in new[] { "OnStartup", "OnStartuped" })
            {
                var il = type.DefineMethod(hook, MethodAttributes.Public, typeof(void), new[] { typeof(object[]) }).GetILGenerator();
                il.Emit(OpCodes.Ldsfld, calls);
                il.Emit(OpCodes.Ldstr, hook + ";");
                il.Emit(OpCodes.Call, concat);
                il.Emit(OpCodes.Stsfld, calls);
                il.Emit(OpCodes.Ret);
            }
            var can = type.DefineMethod("CanRoomElementGrid_SetItemValue", MethodAttributes.Public, typeof(bool), new[] { typeof(object[]) }).GetILGenerator();
            can.Emit(OpCodes.Ldarg_1);
            can.Emit(OpCodes.Ldc_I4_4);
            can.Emit(OpCodes.Ldc_I4_1);
            can.Emit(OpCodes.Box, typeof(bool));
            can.Emit(OpCodes.Stelem_Ref);
            can.Emit(OpCodes.Ldc_I4_0);
            can.Emit(OpCodes.Ret);
            type.DefineDefaultConstructor(MethodAttributes.Public);
            type.CreateType();

            var helper = module.DefineType("Test.Helper", TypeAttributes.Public | TypeAttributes.Class);
            helper.DefineMethod("OnStartup", MethodAttributes.Public, typeof(void), new[] { typeof(object[]) }).GetILGenerator().ThrowException(typeof(InvalidOperationException));
            helper.DefineDefaultConstructor(MethodAttributes.Public);
            helper.CreateType();

            assemblyBuilder.Save(name + ".dll");

            return Assembly.LoadFrom(Path.Combine(dir, name + ".dll")).GetType("Test.RecordingPlugin").GetField("Calls");
        }
    }
}
