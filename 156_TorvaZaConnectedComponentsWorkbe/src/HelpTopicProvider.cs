/*
 * Maps item names to help topic strings, first from XML parsed out of HelpRes.HelpTopics and then
 * from a dictionary of topics added at runtime. The static constructor builds the single instance
 * and parses the XML then. Each lookup scans all HelpTopic elements at any depth for a matching
 * name attribute, and an XML match wins over an added entry.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;
  using SELDALOR.Core.Globalization;

  public sealed class HelpTopicProvider {
    private XElement xmlRoot_;
    private IDictionary<string, string> additionalHelpTopicDict;

    private HelpTopicProvider() {
      // If parsing throws, the static constructor fails and the type becomes unusable.
      LoadHelpTopicXML();
      additionalHelpTopicDict = new Dictionary<string, string>();
    }

    static HelpTopicProvider() { 
      Instance = new HelpTopicProvider(); 
    }

    public static HelpTopicProvider Instance { get; private set; }

    public string GetTopic(string itemName) {
      XElement childTopicElement = GetHelpTopicElement(itemName);
      if (childTopicElement != null) {
        // An element without a topic attribute yields null here rather than falling back to the
        // dictionary.
        return (string) childTopicElement.Attribute("topic");
      }
      return additionalHelpTopicDict.ContainsKey(itemName)? additionalHelpTopicDict[itemName]: null;
    }

    public string GetTopicOrDefault(string itemName, string defaultTopic) {
      XElement childTopicElement = GetHelpTopicElement(itemName);
      if (childTopicElement != null) {
        return (string) childTopicElement.Attribute("topic");
      }
        return additionalHelpTopicDict.ContainsKey(itemName)? additionalHelpTopicDict[itemName]: defaultTopic;
    }

    private void LoadHelpTopicXML() {
      xmlRoot_ = XElement.Parse(HelpRes.HelpTopics);
    }

     #region Xml Query Methods

    private IEnumerable<XElement> AllTopics() {
      return xmlRoot_.Descendants("HelpTopic");
    }

    private XElement GetHelpTopicElement(string itemName) {
      // A linear scan where the first of any repeated names wins.
      return AllTopics()
        .FirstOrDefault(e => (string) e.Attribute("name") == itemName);
    }
     #endregion

    /// <summary>
    /// Adds additional pair to the dictonary for help topic 
    /// </summary>
    /// <param name="key">Key(feature helpContext)</param>
    /// <param name="value">value is the help topic to be added</param>
    /// <returns>boolean data representing whether is been added or not</returns>
    public bool AddHelpTopic(string key,string value)
    {
      XElement childTopicElement = GetHelpTopicElement(key);
      // A key already present in the XML or added earlier returns false, and the existing value is
      // kept.
      if (childTopicElement == null)
      {
        if (!additionalHelpTopicDict.ContainsKey(key))
        {
          additionalHelpTopicDict.Add(key, value);
          return true;
        }
      }
      return false;
    }
  }
}
