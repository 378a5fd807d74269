/*
 * Works out once, at type initialization, whether the code runs inside a visual designer and
 * exposes that cached answer through IsDesignMode.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;

namespace BRIROTO.GUI.Utilities
{
  public static class Globals
  {
	//http://stackoverflow.com/questions/243532/how-do-i-detect-whether-a-wpf-app-is-being-displayed-in-the-designer-and-not-at
	  static bool GetIsDesignMode()
	  {
		  System.Windows.DependencyProperty prop = System.ComponentModel.DesignerProperties.IsInDesignModeProperty;
		  bool isDesignMode = (bool)System.ComponentModel.DependencyPropertyDescriptor.FromProperty(prop, typeof(System.Windows.FrameworkElement)).Metadata.DefaultValue;

		  // When the design-mode property's default value is false, a host process whose name
		  // starts with devenv still counts as design mode.
		  if (!isDesignMode && System.Diagnostics.Process.GetCurrentProcess().ProcessName.StartsWith("devenv"))
			  isDesignMode = true;

		  return isDesignMode;
	  }

	  private static readonly bool isInDesignMode = GetIsDesignMode();
	  public static bool IsDesignMode { get { return isInDesignMode; } }
  }

}
