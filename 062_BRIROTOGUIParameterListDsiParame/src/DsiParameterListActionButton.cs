/*
 * A catalog action button that offers the DSI parameter list for a module port. Setting
 * CurrentModulePort decides Supported from the module's data. The button is supported only when
 * the module holds a non-null parameter object with at least one parameter and the device's
 * support bits do not flag custom parameters.
 */
using System;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList
{
	/// <summary>
	/// Action button that opens the DSI parameter list.
	/// </summary>
	public class DsiParameterListActionButton : ParameterListActionButton, ICatalogObject
	{
		// GUID -----------------
		internal const string IDsiParameterListActionButton = "57AD9908-5CD2-4D84-B35B-4595CE7B7CA7";

		public override ModulePort CurrentModulePort
		{
			get
			{
				return base.CurrentModulePort;
			}
			set
			{
				base.CurrentModulePort = value;

				Module module = value.Module as Module;
                if (module.Data_ContainsKey<IDsiParameters>())
			    {
                    IDsiParameters pobj = module.Data_GetValue<IDsiParameters>();
					if (pobj != null)
					{
						if (pobj.Parameters.Count > 0)
						{
							Supported = true;
							// The control type is only set on this supported path.
							m_typeofUserControl = typeof(DsiParameterList);
						}
						else
						{
							Supported = false;
						}
					}
					else
					{
						Supported = false;
					}

                    IDsiDeviceInfo infoObj = module.Data_GetValue<IDsiDeviceInfo>();
                    // This check runs after the parameter-count check and overrides it: even with
                    // parameters present, a set CustomParameter bit turns the button off.
                    bool hasCustomParameter = EnumHelper.IsBitSetUInt16(infoObj.SupportBits.LastRead.Value_Data, DsiSupportBits.CustomParameter);
                    if (hasCustomParameter)
                    {
                        Supported = false;
                    }
				}
				else
				{
					Supported = false;
				}
			}
		}

		#region ICatalogObject Members

		public ICatalogObject CloneWithoutData ()
		{
			// The clone has no port yet, so its Supported state is decided when a port is
			// assigned.
			return new DsiParameterListActionButton ();
		}

		#endregion
	}
}
