using System;

namespace SELDALOR.Micro800.Motion
{
    /// <summary>An axis of the motion configuration (a PTO axis or a feedback axis): its name and logical id.</summary>
    public interface IAxisBase
    {
        string Name { get; set; }

        UInt16 LogicalAxisId { get; set; }
    }
}
