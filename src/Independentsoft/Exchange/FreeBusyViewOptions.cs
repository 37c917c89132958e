/*
 * Options of the free/busy part of GetUserAvailability: the time window, the merged interval in
 * minutes and the kind of view asked for. ToXml writes the FreeBusyViewOptions element.
 */
namespace Independentsoft.Exchange
{
    public class FreeBusyViewOptions
    {
        private TimeDuration timeWindow;
        /// <summary>
        /// Defaults to 30. ToXml always writes this value, because an int is never absent, so a
        /// zero or negative value set by a caller is written as it is.
        /// </summary>
        private int mergedFreeBusyIntervalInMinutes = 30;
        /// <summary>
        /// Starts at Detailed, so the RequestedView element is written unless a caller sets the
        /// view to None.
        /// </summary>
        private FreeBusyViewType requestedView = FreeBusyViewType.Detailed;

        public FreeBusyViewOptions()
        {
        }

        /// <summary>
        /// The interval keeps its default of 30 and the view keeps Detailed.
        /// </summary>
        public FreeBusyViewOptions(TimeDuration timeWindow)
        {
            this.timeWindow = timeWindow;
        }

        public FreeBusyViewOptions(TimeDuration timeWindow, FreeBusyViewType requestedView)
        {
            this.timeWindow = timeWindow;
            this.requestedView = requestedView;
        }

        /// <summary>
        /// Builds the element by string concatenation in a fixed order: TimeWindow, then
        /// MergedFreeBusyIntervalInMinutes, then RequestedView. For example, with no window and the
        /// defaults, it yields the open tag, the interval element holding 30, the RequestedView
        /// element, and the close tag.
        /// </summary>
        internal string ToXml()
        {
            string xml = "<t:FreeBusyViewOptions>";

            // A null window is left out entirely instead of being written as an empty element.
            if (timeWindow != null)
            {
                xml += timeWindow.ToXml("TimeWindow", false);
            }

            xml += "<t:MergedFreeBusyIntervalInMinutes>" + mergedFreeBusyIntervalInMinutes.ToString() + "</t:MergedFreeBusyIntervalInMinutes>";

            // None is the only value that drops the RequestedView element.
            if (requestedView != FreeBusyViewType.None)
            {
                // The enum is turned into its text through EnumUtil, not through ToString.
                xml += "<t:RequestedView>" + EnumUtil.ParseFreeBusyViewType(requestedView) + "</t:RequestedView>";
            }

            xml += "</t:FreeBusyViewOptions>";

            return xml;
        }

        public TimeDuration TimeWindow
        {
            get { return timeWindow; }
            set { timeWindow = value; }
        }

        public int MergedFreeBusyIntervalInMinutes
        {
            get { return mergedFreeBusyIntervalInMinutes; }
            set { mergedFreeBusyIntervalInMinutes = value; }
        }

        public FreeBusyViewType RequestedView
        {
            get { return requestedView; }
            set { requestedView = value; }
        }
    }
}
