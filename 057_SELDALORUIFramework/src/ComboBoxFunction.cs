using System;


namespace SELDALOR.UI.Framework
{
  /// <summary>
  /// This class encapsulates the value that will shown on a custom ComboBox,
  /// as well as the information describing whether the value is valid or not
  /// when the ComboBox is in the disabled state.
  /// </summary>
  public class ComboBoxFunction
  {
    /// <summary>
    /// new the ComboBoxFunction object
    /// </summary>
    /// <param name="stringID">the string ID of the item</param>
    /// <param name="avaliable">the valid tag of the item</param>
    public ComboBoxFunction(string stringID, bool avaliable)
    {
      // The string is shown as entered and is also returned by ToString. Availability may change
      // later, and the combo box reads it on each draw and each selection.
      this.customValue = stringID;
      this.customIsAvailable = avaliable;
    }

    /// <summary>
    /// Gets the item value
    /// </summary>
    public string Value
    {
      get
      {
        return this.customValue;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the item value is valid
    /// </summary>
    public bool IsAvailable
    {
      get
      {
        return this.customIsAvailable;
      }

      // Changing this does not repaint the combo box, so the grey state appears only at the next
      // redraw.
      set
      {
        this.customIsAvailable = value;
      }
    }

    /// <summary>
    /// Convert this object to its string representation.
    /// </summary>
    /// <returns>the string representation of this object.</returns>
    public override string ToString()
    {
      return this.customValue;
    }

    /// <summary>
    /// the string value member for the ComboBoxFunction
    /// </summary>
    private string customValue;
    /// <summary>
    /// the valid flag member of the ComboBoxFunction
    /// </summary>
    private bool customIsAvailable;


  }
}
