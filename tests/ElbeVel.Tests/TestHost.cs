using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// SubscriptionManager.Save and MainForm's AppDataDir name their folder after the entry assembly,
	/// which xunit's test domain lacks. Running an empty program in this domain makes it the entry
	/// assembly (Mono sets the domain's entry assembly on its first Main). Its name holds "ElbeVel",
	/// so MainForm's check for an old notifier's folder leaves the data folder alone.
	/// </summary>
	internal static class TestHost
	{
		private static readonly object gate = new object();

		internal static string EnsureEntryAssembly()
		{
			lock(gate)
			{
				if(Assembly.GetEntryAssembly() == null)
				{
					string dir = Path.Combine(Path.GetTempPath(), "elbevel-host-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(dir);
					AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ElbeVelTestHost"), AssemblyBuilderAccess.Save, dir);
					TypeBuilder tb = ab.DefineDynamicModule("ElbeVelTestHost", "ElbeVelTestHost.exe").DefineType("Host");
					MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
					main.GetILGenerator().Emit(OpCodes.Ret);
					tb.CreateType();
					ab.SetEntryPoint(main);
					ab.Save("ElbeVelTestHost.exe");
					AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "ElbeVelTestHost.exe"));
					Directory.Delete(dir, true);
				}
				return Assembly.GetEntryAssembly().GetName().Name;
			}
		}
	}
}
