/*
 * Maps item names to help topics using an XML resource that is parsed once, when the single
 * instance is created. Each lookup scans every HelpTopic element and takes the first whose name
 * attribute equals the item name. GetTopic returns null when nothing matches, while
 * GetTopicOrDefault returns the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.Core.Globalization;

namespace SELDALOR.HelpProvider
{
    public sealed class HelpTopicProvider
    {
        static HelpTopicProvider()
        {
            Instance = new HelpTopicProvider();
        }

        /// <summary>
        /// Gets the one and only anchor object. If no instance is yet there, a new instance will be created
        /// </summary>
        public static HelpTopicProvider Instance
        {get;private set;}

        public string GetTopic(string itemName)
        {
            XElement topicElement = GetHelpTopicElement(itemName);

            if (topicElement != null)
            {
                // A matching element with no topic attribute casts to null here.
                return (string)topicElement.Attribute("topic");
            }

            return null;
        }

        public string GetTopicOrDefault(string itemName, string defaultTopic)
        {
            XElement topicElement = GetHelpTopicElement(itemName);

            if (topicElement != null)
            {
                return (string)topicElement.Attribute("topic");
            }

            return defaultTopic;
        }


        private HelpTopicProvider()
        {
            LoadHelpTopicXML();
        }

        private void LoadHelpTopicXML()
        {
            xmlRoot_ = XElement.Parse(HelpRes.HelpTopics);
        }

        private IEnumerable<XElement> AllTopics()
        {
            return xmlRoot_.Descendants("HelpTopic");
        }

        private XElement GetHelpTopicElement(string itemName)
        {
            // Descendants searches at any depth, so duplicate names resolve to the first in
            // document order. A null itemName matches an element that has no name attribute.
            return AllTopics().FirstOrDefault(e => (string)e.Attribute("name") == itemName);
        }

        XElement xmlRoot_=null;

    }
}
