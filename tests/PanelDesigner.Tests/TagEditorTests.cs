/*
 * Tests the tag editor view model, which finds the bridge through ShellHost. Each test therefore
 * registers a new bridge under SPVcBridgeServices and calls InitRuntimeService before touching
 * ExternalTags, and a second TagEditorVM set up the same way reads back what the bridge kept.
 */
using System.Linq;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcTagEditorPackage.VM;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The tag editor's view model over the bridge, which it reaches through the shell.</summary>
    [Collection("Shell")]
    public class TagEditorTests
    {
        [Fact]
        public void TagAddedRenamedAndDeletedAndADuplicateNameRefused()
        {
            ShellHost.Instance.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            var editor = new TagEditorVM();
            editor.InitRuntimeService();
            editor.AddVMExtTag();
            editor.AddVMExtTag();
            // The tags are taken by index, in the order the two AddVMExtTag calls made them.
            VMExtTag first = editor.ExternalTags[0], second = editor.ExternalTags[1];

            first.Name = "Speed";
            // The indexer gives a property's validation message, and an empty string means the
            // name was accepted.
            Assert.Equal("", first["Name"]);
            second.Name = "Speed";

            // The duplicate is reported on the tag that takes a name already in use.
            Assert.Equal("Tag name must be unique", second["Name"]);

            editor.DeleteVMExtTag(new[] { first }.ToList());
            Assert.Single(editor.ExternalTags);
            var reread = new TagEditorVM();
            reread.InitRuntimeService();
            // The tag left after deleting the first one reads back as Tag2 rather than Speed, so
            // the refused duplicate name was not stored.
            Assert.Equal("Tag2", reread.ExternalTags.Single().Name);
        }

        [Fact]
        public void RedoAfterANewEditDoesNotReplayTheUndoneChange()
        {
            ShellHost.Instance.Add(typeof(SPVcBridgeServices), BridgeTests.StartBridge());
            var editor = new TagEditorVM();
            editor.InitRuntimeService();
            editor.AddVMExtTag();
            VMExtTag tag = editor.ExternalTags[0];
            string original = tag.Name;

            tag.Name = "Speed";
            // The undo takes back the rename, and a new Description edit comes before Redo; the
            // asserts need the name to stay at its original and the description to stay "Motor".
            editor.Undo("ExternalTag");
            tag.Description = "Motor";
            editor.Redo("ExternalTag");

            Assert.Equal(original, tag.Name);
            Assert.Equal("Motor", tag.Description);
        }
    }
}
