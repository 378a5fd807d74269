/*
 * Module type built by DllModuleProfileLoader. It adds a product description and a profile version
 * to ModuleBase.
 */
using System;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
	internal class DllModule : ModuleBase, IDllModule
	{
		public string ProductDescription { get; internal set; }

		public Version ModuleVersion { get; internal set; }
	}
}
