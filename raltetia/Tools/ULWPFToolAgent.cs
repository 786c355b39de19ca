/*
 * Defines the base that every tool plugs in through. Display name and group name are held as
 * dependency properties, each subclass supplies an icon and a home page, and a tool may offer a
 * state to replay at the next launch. Tools sort against one another only by ToolGroupSortOrder,
 * so a plain Sort call can order a list of agents for the side panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace raltetia.Tools
{
    /// <summary>
    /// This is the abstract class that represents a WPF tool
    /// that can be integrated seamlessly into our framework.
    /// </summary>
    public abstract class ULWPFToolAgent : DependencyObject, IComparable
    {
        /// <summary>
        /// The tool agent's display name, which is e.g.
        /// the name that will appear on the sidebar.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(ULWPFToolAgent));

        /// <summary>
        /// An icon that represents the tool, if desired.
        /// </summary>
        public abstract BitmapImage Icon { get; }

        /// <summary>
        /// Get the first window of the tool.  The tool should keep
        /// track of any information of its state.
        /// </summary>
        public abstract Page GetHomePageWithArguments(List<object> args);

        /// <summary>
        /// A convenience, see above.
        /// </summary>
        public string DisplayName
        {
            // Reads and writes go through the dependency property system, so the value can be
            // bound or styled like any other dependency property.
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public static readonly DependencyProperty ToolGroupNameProperty =
            DependencyProperty.Register("ToolGroupName", typeof(string), typeof(ULWPFToolAgent));
        /// <summary>
        /// The name of the group the tool belongs to.
        /// </summary>
        public string ToolGroupName
        {
            get { return (string)GetValue(ToolGroupNameProperty); }
            set { SetValue(ToolGroupNameProperty, value); }
        }

        /// <summary>
        /// Defines where a particular tool should appear on the
        /// sidepanel.
        /// </summary>
        public virtual int ToolGroupSortOrder
        {
            // Subclasses that don't override this all share int.MaxValue, so they sort after every
            // tool that supplies a smaller order.
            get { return int.MaxValue; }
        }

        /// <summary>
        /// Define a state to replay on the next launch.
        /// </summary>
        public virtual CustomContentState StateToReplayOnNextAppLaunch()
        {
            // Returning null means the base agent offers no state to replay.
            return null;
        }

        /// <summary>
        /// This method gives us the ability to sort tools, e.g.
        /// in a list.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Agents with the same sort order compare as 0, so this method leaves their order
            // after sorting undefined. A non-agent argument throws ArgumentException. A null
            // argument fails the type test and then throws NullReferenceException from
            // obj.ToString() while the message is built.
            if (obj is ULWPFToolAgent)
            {
                ULWPFToolAgent otherAgent = obj as ULWPFToolAgent;
                return this.ToolGroupSortOrder.CompareTo(otherAgent.ToolGroupSortOrder);
            }
            else
                throw new ArgumentException("Tried to compare a ULWPFToolAgent and a " + obj.ToString());
        }
    }
}
