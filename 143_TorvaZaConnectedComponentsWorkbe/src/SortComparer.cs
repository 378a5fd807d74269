/*
 * Orders items by one property read through a PropertyDescriptor, then applies a sort direction.
 * If both values print as digit-only strings, they are compared as unsigned integers. Otherwise
 * the comparer uses whichever value is IComparable, then falls back to comparing the ToString
 * forms. A null value becomes an empty string, which never counts as numeric.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Text.RegularExpressions;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    internal class SortComparer<T> : IComparer<T>
    {
        #region Data Members

        private PropertyDescriptor m_PropDesc;
        private ListSortDirection m_Direction;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for Sorting
        /// </summary>
        /// <param name="propDesc"></param>
        /// <param name="direction"></param>
        public SortComparer(PropertyDescriptor propDesc, ListSortDirection direction)
        {
            m_PropDesc = propDesc;
            m_Direction = direction;
        }
        #endregion

        #region Methods

        /// <summary>
        /// method to compare x and y
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        int IComparer<T>.Compare(T x, T y)
        {
            // Both values are read through the same descriptor given at construction. A null
            // descriptor fails on these lines.
            object xValue = m_PropDesc.GetValue(x);
            object yValue = m_PropDesc.GetValue(y);

            return CompareValues(xValue, yValue, m_Direction);
        }

        /// <summary>
        /// method to compare x and y
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="yValue"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        private int CompareValues(object xValue, object yValue, ListSortDirection direction)
        {
            int valueComparison = 0;
            // The pattern is anchored at both ends. It accepts one or more digits and nothing
            // else, so an empty string or a value like "-3" or "1.5" takes the later branches.
            Regex regexNumOnly = new Regex("^\\d+$");
            string xStringVal = xValue == null ? string.Empty : xValue.ToString();
            string yStringVal = yValue == null ? string.Empty : yValue.ToString();

            if (regexNumOnly.IsMatch(xStringVal) && regexNumOnly.IsMatch(yStringVal))
            {
                // Convert strings to uint when possible to sort properly.
                // (Some sorts will fail otherwise, like "19" < "2")
                uint xIntStr = Utility.UInt32Parse(xStringVal);
                // For "19" and "2" this gives 19 and 2, so the result is 1. A plain string
                // comparison would put "19" first.
                uint yIntStr = Utility.UInt32Parse(yStringVal);

                if (xIntStr < yIntStr)
                {
                    valueComparison = -1;
                }
                else if (xIntStr == yIntStr)
                {
                    valueComparison = 0;
                }
                else if (xIntStr > yIntStr)
                {
                    valueComparison = 1;
                }
            }
            else if (xValue is IComparable)
            {
                valueComparison = ((IComparable)xValue).CompareTo(yValue);
            }
            else if (yValue is IComparable)
            {
                // The sign is negated because the comparison runs from y's side. For a null x and
                // y = 5, 5.CompareTo(null) is 1, giving -1, so null sorts first.
                valueComparison = -((IComparable)yValue).CompareTo(xValue);
            }
            else if (!object.Equals(xValue, yValue))
            {
                // Reached only when neither value is IComparable. Equal objects keep 0; unequal
                // ones are ordered by their string forms.
                valueComparison = xStringVal.CompareTo(yStringVal);
            }

            if (direction == ListSortDirection.Ascending)
            {
                return valueComparison;
            }
            else
            {
                // Descending order flips the sign, so a result of 1 becomes -1.
                return valueComparison * -1;
            }
        }
        #endregion
    }
}
