/*
 * Builds the toolbox tree: a SafetyGroup per lane holds SafetyCategory items, and each category
 * holds function blocks. Both lists grow only by appending, in call order, with no duplicate
 * check. A category's shown text comes from the resources through SLEResourceHelper.
 */
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// The toolbox content of one lane.
    /// </summary>
    public class SafetyGroup : ISafetyGroup
    {
        private readonly List<ISafetyCategory> categories_ = new List<ISafetyCategory>();

        public SafetyGroup(SafetyFunctionLane groupTag)
        {
            GroupTag = groupTag;
            // Starts as the lane's enum member name and can be changed afterwards.
            Name = groupTag.ToString();
        }

        public string Name { get; set; }

        public SafetyFunctionLane GroupTag { get; private set; }

        /// <summary>
        /// Returns the live list, so a caller's changes alter the group itself.
        /// </summary>
        public List<ISafetyCategory> Categories
        {
            get { return categories_; }
        }

        public void AddCategory(ISafetyCategory category)
        {
            categories_.Add(category);
        }
    }

    /// <summary>
    /// One toolbox expander: a named group of function blocks.
    /// </summary>
    public class SafetyCategory : ISafetyCategory
    {
        private readonly List<IFunctionBlock> children_ = new List<IFunctionBlock>();

        public SafetyCategory(string name, string resourceId, SafetyFunctionLane groupTag, bool showInToolbox)
        {
            Name = name;
            ResourceId = resourceId;
            GroupTag = groupTag;
            ShowInToolbox = showInToolbox;
        }

        public string Name { get; private set; }

        public string ResourceId { get; private set; }

        /// <summary>
        /// The text of ResourceId, or the name when the resource has none.
        /// </summary>
        public string DisplayedName
        {
            get
            {
                // Looked up on every read: an empty ResourceId, a missing resource or empty
                // resource text all fall back to Name.
                string text = string.IsNullOrEmpty(ResourceId) ? null : SLEResourceHelper.GetString(ResourceId);
                return string.IsNullOrEmpty(text) ? Name : text;
            }
        }

        public SafetyFunctionLane GroupTag { get; set; }

        public List<IFunctionBlock> Children
        {
            get { return children_; }
        }

        public void AddChild(IFunctionBlock element)
        {
            children_.Add(element);
        }

        public bool ShowInToolbox { get; set; }
    }

    /// <summary>
    /// Gives the parameter verifier for a kind of parameters.
    /// </summary>
    public static class ParamsVerifierCreator
    {
        public static IParamsVerifier CreateVerifier<T>() where T : SafetyParams
        {
            // Each call returns a new DummyParamsVerifier whatever T is.
            return new DummyParamsVerifier();
        }
    }
}
