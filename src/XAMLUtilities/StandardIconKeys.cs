/*
 * Defines five resource keys for standard icons, all scoped to this type and told apart by the
 * indices 0 to 4.
 */
using System.Windows;

namespace AlviVik.XAMLUtilities
{
	public static class StandardIconKeys
	{
		public static ResourceKey DefaultIconKey=new ComponentResourceKey(typeof(StandardIconKeys), 0);
		public static ResourceKey ExportIconKey=new ComponentResourceKey(typeof(StandardIconKeys), 1);
		public static ResourceKey ImportIconKey=new ComponentResourceKey(typeof(StandardIconKeys), 2);
		public static ResourceKey ResetIconKey=new ComponentResourceKey(typeof(StandardIconKeys), 3);
		public static ResourceKey EditCopyIconKey=new ComponentResourceKey(typeof(StandardIconKeys), 4);
	}
}
