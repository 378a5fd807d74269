/*
 * Saves and restores this grid's column widths in XML files under the common resource path, keyed
 * by the grid's Name. One file holds defaults and the other holds the user's layout. Both have a
 * Columns root with one element per grid, and inside it one element per column whose text is the
 * width. On control creation the current widths are written as defaults; an existing entry is left
 * alone, so for each grid name this takes effect once. Clicking a column header opens a menu that
 * either saves the current widths to the user file or reapplies the defaults and then writes them
 * to the user file.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;

namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// A custom grid with write/read to XML functionality for persisting column settings.
    /// </summary>
    public class PVcDataGridView : System.Windows.Forms.DataGridView
    {
        public static string GetXMLPath(bool defaultValues)
        {
            // Passing true selects DefaultColData.xml; otherwise ColData.xml is used; both names
            // are appended directly to the common resource path.
            if (!defaultValues)
                return PVcApplication.GetCommonResourcePath() + "ColData.xml";
            else
                return PVcApplication.GetCommonResourcePath() + "DefaultColData.xml";
        }

        #region Constructor

        public PVcDataGridView()
        {
            // Every header click, with any mouse button, builds and shows the layout menu.
            ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(_ColumnHeaderMouseClick);
        }

        #endregion

        #region Public Methods

        protected override void OnCreateControl()
        {
            // make it no sizing rows
            RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            // Runs after base creation; because an existing entry for this grid is kept, the
            // defaults file stores the widths seen at the first creation.
            base.OnCreateControl();
            WriteXMLDataToFile(true);
        }
        #endregion

        #region GridXML
        public void ReadXMLDataFromFile(bool defaultValues)
        {
            XmlDocument doc = new XmlDocument();

            // if file exists
            if (File.Exists(GetXMLPath(defaultValues)))
            {
                // load the file
                XmlTextReader reader = new XmlTextReader(GetXMLPath(defaultValues));
                reader.DtdProcessing = DtdProcessing.Prohibit;
                doc.Load(reader);

                // read elements
                XmlElement root = doc.DocumentElement;
                // Files whose root is not Columns are ignored; every child of the root is cast to
                // XmlElement, and only the one named after this grid is applied.
                if (root.Name == "Columns")
                {
                    XmlNodeList children = root.ChildNodes;
                    foreach (XmlNode node in children)
                    {
                        XmlElement nodeElement = (XmlElement)node;
                        if (nodeElement.Name == Name)
                        {
                            XmlNodeList columns = nodeElement.ChildNodes;
                            foreach (XmlNode column in columns)
                            {
                                XmlElement columnElement = (XmlElement)column;
                                // A column name in the file that no longer exists in the grid
                                // is skipped; the width text must
                                // parse as an integer.
                                if (this.Columns.Contains(columnElement.Name))
                                    this.Columns[columnElement.Name].Width = Convert.ToInt32(columnElement.InnerText);
                            }
                        }
                    }
                }
                reader.Close();
            }
        }

        public void WriteXMLDataToFile(bool defaultValues)
        {
            // Any exception inside this method is swallowed, so a failed load or save ends it
            // without a message.
            try
            {
                if (File.Exists(GetXMLPath(defaultValues)))
                {
                    // load existing file
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(GetXMLPath(defaultValues));
                    XmlElement root = doc.DocumentElement;

                    // search for this grid element
                    XmlNode gridNode = root.SelectSingleNode("/Columns/" + this.Name);

                    // wasn't found
                    if (gridNode == null)
                    {
                        // new element in XML file
                        XmlElement gridElement = doc.CreateElement(Name);
                        // A grid not yet in the file gets a new element holding the current width
                        // of every column, in either file.
                        root.AppendChild(gridElement);
                        foreach (DataGridViewColumn column in this.Columns)
                        {
                            XmlElement columnElement = doc.CreateElement(column.Name);
                            columnElement.InnerText = column.Width.ToString();
                            gridElement.AppendChild(columnElement);
                        }
                    }
                    else
                    {
                        // An existing default entry is not overwritten, so the defaults stay as
                        // first recorded.
                        if (defaultValues)
                            return;
                        foreach (XmlNode column in gridNode.ChildNodes)
                        {
                            // Only columns already listed in the file are updated; a grid column
                            // missing from the file is not added.
                            column.InnerText = this.Columns[column.Name].Width.ToString();
                        }
                    }
                    doc.Save(GetXMLPath(defaultValues));
                }
                else
                {
                    // Create a XML writer
                    using (XmlWriter doc = XmlWriter.Create(GetXMLPath(defaultValues)))
                    {
                        // A newly created file holds only this grid's element.
                        doc.WriteStartDocument();
                        doc.WriteStartElement("Columns");
                        doc.WriteStartElement(Name);
                        foreach (DataGridViewColumn column in this.Columns)
                        {
                            doc.WriteElementString(column.Name, column.Width.ToString());
                        }
                        doc.WriteEndElement();
                        doc.WriteEndElement();
                        doc.WriteEndDocument();
                        doc.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save_MouseClick(object sender, EventArgs e)
        {
            WriteXMLDataToFile(false);
        }

        public void Reset_MouseClick(object sender, EventArgs e)
        {
            // Reset applies the default widths to the columns and then saves them as the user
            // layout.
            ReadXMLDataFromFile(true);

            //update xml file
            WriteXMLDataToFile(false);
        }

        #endregion

        void _ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            MenuItem saveItem = new MenuItem(PVcCommonLibraryStrRes.SaveAsDefaultLayoutSettings);
            MenuItem resetItem = new MenuItem(PVcCommonLibraryStrRes.ResetDefaultLayoutSettings);
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add(saveItem);
            saveItem.Click += new EventHandler(Save_MouseClick);

            cm.MenuItems.Add(resetItem);
            resetItem.Click += new EventHandler(Reset_MouseClick);

            // Menu x position in grid coordinates: the row header width plus the widths of visible
            // columns before the clicked one, e.g. 41 + 100 + 80 = 221 for the third column; the
            // click's x within the header is added when the menu is shown.
            int popupX = (RowHeadersVisible ? RowHeadersWidth : 0);
            bool shouldCheckForScrollOffset = false;
            for (int i = 0; i < e.ColumnIndex; i++)
            {
                if (this.Columns[i].Visible)
                {
                    popupX += this.Columns[i].Width;
                }
                // If any column up to and including the clicked one is not frozen, the horizontal
                // scroll offset is subtracted; when all of them are frozen, the position stays
                // fixed.
                if (!Columns[i].Frozen || !Columns[i + 1].Frozen)
                    shouldCheckForScrollOffset = true;
            }

            if (shouldCheckForScrollOffset)
                popupX -= HorizontalScrollingOffset;
            cm.Show(this, new System.Drawing.Point(e.X + popupX, e.Y));
        }
    }
}
