namespace JALROTIX.PVcScreenEditorPackage
{
    using System.Collections.Generic;
    using System.Linq;
    using JALROTIX.CommonLibrary.Designtime;

    /// <summary>Devices added to a screen: undo deletes them, redo recreates them.</summary>
    public class AddCommand : IUndoRedoCommands
    {
        private readonly List<int> m_DeviceIds;
        private readonly ScreenDevice m_Screen;

        public AddCommand(List<int> deviceIds, ScreenDevice screen)
        {
            m_DeviceIds = deviceIds;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.DeletePanelDevicesForUndoRedo(m_DeviceIds);
        }

        public void Redo()
        {
            m_Screen.RecreatePanelDevicesForUndoRedo(m_DeviceIds);
        }
    }

    /// <summary>Devices deleted from a screen: undo recreates them, redo deletes them again.</summary>
    public class DeleteCommand : IUndoRedoCommands
    {
        private readonly List<int> m_DeviceIds;
        private readonly ScreenDevice m_Screen;

        public DeleteCommand(List<int> deviceIds, ScreenDevice screen)
        {
            m_DeviceIds = deviceIds;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.RecreatePanelDevicesForUndoRedo(m_DeviceIds);
        }

        public void Redo()
        {
            m_Screen.DeletePanelDevicesForUndoRedo(m_DeviceIds);
        }
    }

    /// <summary>A property of devices changed: undo sets the old value, redo the new one.</summary>
    public class PropertyChangedCommand : IUndoRedoCommands
    {
        private readonly List<int> m_DeviceIds;
        private readonly string m_PropName;
        private readonly object m_NewValue;
        private readonly object m_OldValue;
        private readonly ScreenDevice m_Screen;

        public PropertyChangedCommand(List<int> deviceIds, string propName, object newValue, object oldValue, ScreenDevice screen)
        {
            m_DeviceIds = deviceIds;
            m_PropName = propName;
            m_NewValue = newValue;
            m_OldValue = oldValue;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.ChangePanelDevicePropertyForUndoRedo(m_DeviceIds, m_PropName, m_OldValue);
        }

        public void Redo()
        {
            m_Screen.ChangePanelDevicePropertyForUndoRedo(m_DeviceIds, m_PropName, m_NewValue);
        }
    }

    /// <summary>A property of the screen changed: undo sets the old value, redo the new one.</summary>
    public class ScreenPropertyChangedCommand : IUndoRedoCommands
    {
        private readonly string m_PropName;
        private readonly object m_NewValue;
        private readonly object m_OldValue;
        private readonly ScreenDevice m_Screen;

        public ScreenPropertyChangedCommand(string propName, object newValue, object oldValue, ScreenDevice screen)
        {
            m_PropName = propName;
            m_NewValue = newValue;
            m_OldValue = oldValue;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.ChangeScreenPropertyForUndoRedo(m_PropName, m_OldValue);
        }

        public void Redo()
        {
            m_Screen.ChangeScreenPropertyForUndoRedo(m_PropName, m_NewValue);
        }
    }

    /// <summary>
    /// A device moved in the z-order. The callers pass the reference device before the change
    /// first and the one after it second: undo goes back to the first, redo to the second.
    /// </summary>
    public class ZOrderChangedCommand : IUndoRedoCommands
    {
        private readonly int m_DeviceId;
        private readonly int? m_FirstReference;
        private readonly int? m_SecondReference;
        private readonly ScreenDevice m_Screen;

        public ZOrderChangedCommand(int deviceId, int? newReference, int? oldReference, ScreenDevice screen)
        {
            m_DeviceId = deviceId;
            m_FirstReference = newReference;
            m_SecondReference = oldReference;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.ChangeZOrderForUndoRedo(m_DeviceId, m_FirstReference);
        }

        public void Redo()
        {
            m_Screen.ChangeZOrderForUndoRedo(m_DeviceId, m_SecondReference);
        }
    }

    /// <summary>Devices moved or resized by offsets: undo applies them reversed, redo as they are.</summary>
    public class BoundsChangedCommand : IUndoRedoCommands
    {
        private readonly List<int> m_DeviceIds;
        private readonly int m_X, m_Y, m_W, m_H;
        private readonly ScreenDevice m_Screen;

        public BoundsChangedCommand(List<int> deviceIds, int xOffset, int yOffset, int wOffset, int hOffset, ScreenDevice screen)
        {
            m_DeviceIds = deviceIds;
            m_X = xOffset;
            m_Y = yOffset;
            m_W = wOffset;
            m_H = hOffset;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.ChangeBoundsForUndoRedo(m_DeviceIds, -m_X, -m_Y, -m_W, -m_H);
        }

        public void Redo()
        {
            m_Screen.ChangeBoundsForUndoRedo(m_DeviceIds, m_X, m_Y, m_W, m_H);
        }
    }

    /// <summary>
    /// Devices aligned: each device's [x, y] offset is applied reversed on undo and as it is on
    /// redo.
    /// </summary>
    public class AlignmentChangedCommand : IUndoRedoCommands
    {
        private readonly Dictionary<int, List<int>> m_Offsets;
        private readonly ScreenDevice m_Screen;

        public AlignmentChangedCommand(Dictionary<int, List<int>> offsets, ScreenDevice screen)
        {
            m_Offsets = offsets;
            m_Screen = screen;
        }

        public void Undo()
        {
            m_Screen.ChangeAlignmentPropertyForUndoRedo(m_Offsets.ToDictionary(o => o.Key, o => o.Value.Select(v => -v).ToList()));
        }

        public void Redo()
        {
            m_Screen.ChangeAlignmentPropertyForUndoRedo(m_Offsets);
        }
    }
}
