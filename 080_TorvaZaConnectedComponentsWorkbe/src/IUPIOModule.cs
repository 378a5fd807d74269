/*
 * Extends IUPModule with input and output channel counts, input and output config channel counts,
 * a config byte count, a UISupport value, an analog or digital kind, and default configuration
 * data as a List of byte.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{

    public interface IUPIOModule : IUPModule
    {
        int NumInputChan
        {
            get;
        }

        int NumOutputChan
        {
            get;
        }

        int NumInputConfigChan
        {
            get;
        }

        int NumOutputConfigChan
        {
            get;
        }

        int NumOfConfigByte
        {
            get;
        }

        int UISupport
        {
            get;
        }

        eUPIOAnalogDigital Type
        {
            get;
        }
      
        System.Collections.Generic.List<byte> DefConfData
        {
            get;
        }
    }

    /// <summary>
    /// Analog and Digital are aliases that share the values 0 and 1, so they compare equal to
    /// analog and digital.
    /// </summary>
    public enum eUPIOAnalogDigital
    {
        analog,
        digital,
        Analog = analog,
        Digital = digital
    }
}
