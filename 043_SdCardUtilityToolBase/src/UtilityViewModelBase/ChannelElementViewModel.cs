/*
 * Holds a fixed index and caption pair; ToString returns the caption, so a list showing these
 * objects displays their captions.
 */
namespace UtilityViewModelBase
{
    using System;
    using SdCardUtilityToolBase;   

    public class ChannelElementViewModel : ObservableObject
    {
        public ChannelElementViewModel(UInt16 index, string caption)
        {
            ItemIndex = index;
            ItemCaption = caption;
        }

        public UInt16 ItemIndex { get; private set; }

        public string ItemCaption { get; private set; }

        public override string ToString()
        {
            return ItemCaption;
        }
    }
}
