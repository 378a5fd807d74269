/*
 * Exercises WinForms controls and metadata tables: the expandable group box opening, closing and
 * keeping focus, the labeled text box manager painting an invalid border, the data grid's UI
 * Automation header cells, the HSC support value parser and the plug-in page lookup. Each test
 * that builds a form first turns off the automatic WinForms synchronization context. It then shows
 * the form and pumps messages with Application.DoEvents, so that handles, layout, painting and
 * focus are settled before anything is asserted. The grid test installs the UIAutomationStub host
 * before any grid exists.
 */
extern alias UIAutomationStub;
using System;
using System.Drawing;
using System.Windows.Automation.Provider;
using System.Windows.Forms;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Xunit;

namespace ControllerParts.Tests
{
    public class UiAndMetadataTests
    {
        [Fact]
        public void GroupBoxExpandsAndCollapses()
        {
            // The UI Automation providers (IntegerBox, DataGridCtrl) need UIAutomationProvider, which
            // Mono does not ship; the group box needs only its resources. No WinForms
            // synchronization context is left on the test thread, where the driver stand-in's
            // replies would wait for a message loop.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            using (var form = new Form())
            {
                var box = new ExpandableGroupBox { Text = "Ports" };
                form.Controls.Add(box);
                // Showing the form creates the handles, and DoEvents runs the queued messages, so
                // the assertions see the box's state after its first layout.
                form.Show();
                Application.DoEvents();
                // A newly made group box starts collapsed, with its content panel hidden.
                Assert.False(box.IsExpanded);
                Assert.False(box.Content.Visible);

                // The content's visibility follows IsExpanded at once, with no message pumping in
                // between.
                box.IsExpanded = true;
                Assert.True(box.Content.Visible);
                box.IsExpanded = false;
                Assert.False(box.Content.Visible);
                form.Close();
            }
        }

        [Fact]
        public void GroupBoxThatCollapsesOnFocusStaysOpenWhileItsContentIsFocused()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            using (var form = new Form())
            {
                // With FocusChange the box collapses when focus moves; focus that moves to a
                // control inside its own content must not count as leaving.
                var box = new ExpandableGroupBox { Text = "Ports", Collapses = ExpandableGroupBox.ExpandChangesOn.FocusChange };
                var address = new TextBox();
                // The text box sits in Content, so focusing it keeps the focus inside the group
                // box.
                box.Content.Controls.Add(address);
                form.Controls.Add(box);
                form.Show();
                Application.DoEvents();

                box.IsExpanded = true;
                address.Focus();
                // Focus messages are only delivered once the queue is pumped, so the check after
                // this sees the box's reaction to the focus change.
                Application.DoEvents();
                Assert.True(box.IsExpanded);
                form.Close();
            }
        }

        [Fact]
        public void TextBoxManagerDrawsTheInvalidBorderOfABoxGivenItsParentAfterwards()
        {
            // The box is handed to its manager first, then added to the form, as designer code may do.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            using (var form = new Form { BackColor = Color.White })
            {
                var box = new TextBox { Left = 40, Top = 40, TabIndex = 1 };
                // The test expects the border in InvalidBackColor, so red is what the pixel check
                // looks for.
                var manager = new LabeledTextBoxMgr { TextBox = box, InvalidBackColor = Color.Red, ExternalVerifyValue = false };
                // Focus goes to the button: a focused box shows no invalid border.
                form.Controls.Add(new Button { TabIndex = 0 });
                form.Controls.Add(box);
                form.Show();
                // Refresh paints the form at once, and DoEvents then delivers the paint messages
                // that are still queued.
                form.Refresh();
                Application.DoEvents();

                using (var pixel = new Bitmap(1, 1))
                {
                    using (Graphics g = Graphics.FromImage(pixel))
                    {
                        // Reads one screen pixel just outside the box: with the box at (40, 40)
                        // that is client point (39, 45) of the form, turned into screen
                        // coordinates.
                        g.CopyFromScreen(form.PointToScreen(new Point(box.Left - 1, box.Top + 5)), Point.Empty, pixel.Size);
                    }
                    // The colours are compared as ARGB integers, because Color equality also
                    // compares names and a pixel read back never equals the named Color.Red.
                    Assert.Equal(Color.Red.ToArgb(), pixel.GetPixel(0, 0).ToArgb());
                }
                form.Close();
            }
        }

        [Fact]
        public void GridHeaderCellsHaveTheirOwnRuntimeIds()
        {
            // Mono has no UI Automation: the stand-in answers for it, before the grid is loaded.
            UIAutomationStub::UIAutomation.UIAutomationHost.Install();
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // The grid is built in a separate method, so it is only reached after Install has run.
            int[][] ids = RuntimeIdsOfTheHeaderCellsOfATwoColumnGrid();
            // xUnit compares the two arrays by their contents, so the header cells must have
            // different id values and not merely different arrays.
            Assert.NotEqual(ids[0], ids[1]);
        }

        private static int[][] RuntimeIdsOfTheHeaderCellsOfATwoColumnGrid()
        {
            using (var grid = new DataGridCtrl())
            {
                grid.Columns.Add("Name", "Name");
                grid.Columns.Add("Value", "Value");
                // The grid's first child fragment is its header row, and the first and last
                // children of that row are the two column header cells.
                IRawElementProviderFragment header = ((IRawElementProviderFragment)grid).Navigate(NavigateDirection.FirstChild);
                return new[] { header.Navigate(NavigateDirection.FirstChild).GetRuntimeId(), header.Navigate(NavigateDirection.LastChild).GetRuntimeId() };
            }
        }

        [Fact]
        public void HscPlugInSupportValueGivesTheMode()
        {
            // The value "3" parses to both feedback and identification support.
            var feedback = new HSCSupportedModeParser("3");
            Assert.True(feedback.IsFeedbackModeSupported());
            Assert.Equal(eControllerSupportHSCMode.FBAndIdentification, feedback.GetCurrentControllerSupportHSCMode());

            var identification = new HSCSupportedModeParser("1");
            Assert.True(identification.IsIdentificationOnlySupported());
            Assert.False(identification.IsFeedbackModeSupported());

            // An empty value parses without throwing and gives no support at all.
            var none = new HSCSupportedModeParser("");
            Assert.False(none.IsMotionSupported());
            Assert.Equal(eControllerSupportHSCMode.NotSupport, none.GetCurrentControllerSupportHSCMode());
        }

        [Fact]
        public void EveryPlugInPageEntryHasItsOwnModule()
        {
            // The dictionary indexer throws if a module has no entry, so each of these lines also
            // checks that the module is present.
            Assert.Equal(UPModulePageType.DigitalIOUPB, UPTDBPageCreatorMetadata.UPTDBSubTreeNodeDefineDict[UPModulePhysicalIds.MOD_1762_OB16]);
            Assert.Equal(UPModulePageType.GeneralTDBUPB, UPTDBPageCreatorMetadata.UPTDBSubTreeNodeDefineDict[UPModulePhysicalIds.MOD_1764_OW16]);
        }
    }
}
