/*
 * Holds a screen node's name, screen number and id, and raises PropertyChanged after each set,
 * even when the value is unchanged. PvcScreenNode subscribes to that event in PostInit, writes
 * Name from its own setter, and compares ScreenNum with the application's startup screen to pick
 * its icon.
 */
namespace SELDALOR.PVC.vsx.Nodes
{
   using System;
   using System.ComponentModel;
   using ZalveLia.Acf.Core.Authoring;
   using ZalveLia.Acf.ProjectType.Core.Authoring;
   using PvcGlobalization = SELDALOR.PVC.Globalization;

    public class PvcScreenNodeProperties
    {
        private string m_Name;
      /// <summary>
      /// Defaults to 0, the same value ImageIndex uses when it cannot read a startup screen.
      /// </summary>
      private int   m_ScreenNum;
      private int   m_Id;
      
      public PvcScreenNodeProperties()
      {
         m_Name = String.Empty;
      }

      public event PropertyChangedEventHandler PropertyChanged;

    public string Name
         {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                NotifyPropertyChanged("Name");
            }
         }

   public int ScreenNum
   {
      get
      {
         return m_ScreenNum;
      }
      set
      {
         m_ScreenNum = value;
         NotifyPropertyChanged("ScreenNum");
      }
   }


   public int Id
   {
      get
      {
         return m_Id;
      }
      set
      {
         m_Id = value;
         NotifyPropertyChanged("Id");
      }
   }
     

      private void NotifyPropertyChanged(string info)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(info));
         }
      }  
   }
}
