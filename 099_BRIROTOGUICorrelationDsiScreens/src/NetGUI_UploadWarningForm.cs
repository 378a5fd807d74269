/*
 * Defines two value types that carry per-port mismatch lists, and a warning form built from a
 * project node and an online node. The constructor stores both nodes, shows the online connection
 * path or a placeholder, then fills the form with warning sections. Device type, revision and
 * rating mismatches each get a section only when present, in that order. Each section has a click
 * handler that opens a dialog listing that category's mismatches, read from fields set during
 * construction. A closing prompt about continuing the upload is always added last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.StdDrive.DSI.NetworkAddress;
using BRIROTO.StdDrive.DSI.ThisUnit;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.GUI.Correlation;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
   /// <summary>
   /// Holds one list per mismatch category; the form reads Count on all three, so whoever fills
   /// this must leave none of them null.
   /// </summary>
   public struct DeviceDiffs
   {
      public List<Mismatch> DeviceTypeMismatches { get; set; }
      public List<Mismatch> RatingMismatches { get; set; }
      public List<Mismatch> RevisionMismatches { get; set; }
   }

   /// <summary>
   /// Pairs an identifier with the project-side and online-side text for one mismatch; nPort holds
   /// text, not a number.
   /// </summary>
   public struct Mismatch
   {
      public string nPort;
      public string sProject;
      public string sOnline;

      /// <summary>
      /// The port number is stored as text (port 3 gives "3") and both value strings start empty.
      /// </summary>
      public Mismatch(int port)
      {
         nPort = port.ToString();
         sProject = string.Empty;
         sOnline = string.Empty;
      }

      public Mismatch(int port, string project, string online)
      {
         nPort = port.ToString();
         sProject = project;
         sOnline = online;
      }

      /// <summary>
      /// The identifier is stored as given, so an entry need not be a port number.
      /// </summary>
      public Mismatch(string id, string project, string online)
      {
         nPort = id;
         sProject = project;
         sOnline = online;
      }
   }

   public class UploadWarningForm : WarningForm
   {
      // vars
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// Leaves the node fields unset and adds no warning sections.
      /// </summary>
      public UploadWarningForm()
      {
         InitializeComponent();
      }

      // use this constructor for creating the warning form for a node
      public UploadWarningForm(BRIROTO.DataModel.INode projectNode, BRIROTO.DataModel.INode onlineNode)
      {
         // The nodes are stored first because AddWarningMessages reads them, and that call comes
         // after InitializeComponent so the sections are added to an already built form.
         m_baseDeviceNode = projectNode;
         m_onlineNode = onlineNode;
         
         InitializeComponent();

         // set drive path if node connected
         if (m_onlineNode != null)
         {
            PathTextBox.Text = m_onlineNode.Connection.ConnectionPath;
         }
         // error getting online path
         if (PathTextBox.Text.Length == 0)
         {
            PathTextBox.Text = "Error getting path";
         }
         AddWarningMessages();
      }

      private void AddWarningMessages()
      {
         // The lists are kept in fields so the click handlers later show exactly the mismatches
         // that produced the sections.
         DeviceDiffs diffs = DetermineDeviceDifferences(m_baseDeviceNode, m_onlineNode);
         m_deviceTypeMismatches = diffs.DeviceTypeMismatches;
         m_ratingMismatches = diffs.RatingMismatches;
         m_revisionMismatches = diffs.RevisionMismatches;
         //Device Type Mismatches 
         if (m_deviceTypeMismatches.Count == 1)
         {
            AddNewDetailsSection(string.Format(Resources.UploadInfoDeviceTypeSingle, m_deviceTypeMismatches[0].nPort), new EventHandler(DeviceTypeMismatchButton_Click));
         }
         if (m_deviceTypeMismatches.Count > 1)
         {
            AddNewDetailsSection(GetList(Resources.UploadInfoDeviceTypeMultiple, m_deviceTypeMismatches), new EventHandler(DeviceTypeMismatchButton_Click));
         }
         //Revision Mismatches
         if (m_revisionMismatches.Count == 1)
         {
            AddNewDetailsSection(string.Format(Resources.UploadInfoRevisionSingle, m_revisionMismatches[0].nPort),
               new EventHandler(RevisionMismatchButton_Click));
         }
         if (m_revisionMismatches.Count > 1)
         {
            AddNewDetailsSection(GetList(Resources.UploadInfoRevisionMultiple, m_revisionMismatches), new EventHandler(RevisionMismatchButton_Click));
         }
         //Rating Mismatches
         if (m_ratingMismatches.Count == 1)
         {
            AddNewDetailsSection(string.Format(Resources.UploadInfoConfigSingle, m_ratingMismatches[0].nPort), new EventHandler(RatingMismatchButton_Click));
         }
         if (m_ratingMismatches.Count > 1)
         {
            AddNewDetailsSection(GetList(Resources.UploadInfoConfigMultiple, m_ratingMismatches), new EventHandler(RatingMismatchButton_Click));
         }
         // Added whatever the mismatch counts are, and passes no click handler.
         AddNewDetailsSection(Environment.NewLine + Resources.ContinueUpload, null);
      }

      // event handlers
      protected void DeviceTypeMismatchButton_Click(object sender, EventArgs e)
      {
         // Each handler opens the same kind of dialog with its own title and its stored list.
         ShowMismatchDialog(Resources.DeviceTypeMismatch, m_deviceTypeMismatches);
      }

      protected void RevisionMismatchButton_Click(object sender, EventArgs e)
      {
         ShowMismatchDialog(Resources.RevisionMismatch, m_revisionMismatches);
      }

      protected void RatingMismatchButton_Click(object sender, EventArgs e)
      {
         ShowMismatchDialog(Resources.RatingMismatch, m_ratingMismatches);
      }

      // clean up any resources being used
      protected override void Dispose( bool disposing )
      {
         // Components are released only on an explicit dispose, not from finalization.
         if( disposing )
         {
            if(components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region from WarningForm
      // required method for Designer support - do not modify
      // the contents of this method with the code editor
      private void InitializeComponent()
      {
         this.SuspendLayout();
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(337, 126);
         this.Name = "UploadWarningForm";
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion
   }
}
