/*
 * Gives a template an on/off flag, a date window, an optional set of enabled groups and a target
 * value that decides which signatures it is attached to. Each setter raises IsChanged only when
 * the stored value really changes. IsActiveNow combines the flag with the window measured against
 * today's date. UpdateInUseBy then uses that result, optionally widened to templates that start
 * later, to fill _inUseBy with targeted top-level templates that are themselves in use. The
 * serialise, legacy-load and clone overrides extend the base versions: legacy load calls the base
 * first, while writing and cloning call it last.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using Evtalor.RuntimeSupport;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml;

    public abstract partial class AppendableTemplate : Template
    {
        /// <summary>
        /// Raw target value; IsAppendedTo and UpdateInUseBy read the targets through
        /// GetAppendedToIdentifiers rather than from this string.
        /// </summary>
        private string _appendTo = null;
        /// <summary>
        /// Null or an empty collection both mean the template applies to every group, as
        /// EnabledForAllGroups reports.
        /// </summary>
        private SerialisableGroupCollection _enabledGroups = null;
        private bool _active = true;
        /// <summary>
        /// MinValue and MaxValue act as "no start" and "no end"; IsActiveNow ignores a bound that
        /// still holds its sentinel.
        /// </summary>
        private DateTime _scheduleStart = DateTime.MinValue;
        private DateTime _scheduleEnd = DateTime.MaxValue;

        protected AppendableTemplate()
            :
            base()
        {
        }

        internal AppendableTemplate(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            :
            base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateCharacteristics Characteristics => TemplateCharacteristics.None;

        public bool Active
        {
            get => _active;
            set
            {
                if (value != _active)
                {
                    _active = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime ScheduleStart
        {
            get => _scheduleStart;
            set
            {
                if (value != _scheduleStart)
                {
                    _scheduleStart = value;
                    IsChanged = true;
                }
            }
        }

        public DateTime ScheduleEnd
        {
            get => _scheduleEnd;
            set
            {
                // Any year-9999 value is stored as DateTime.MaxValue, so 9999 at midnight and 9999
                // at noon both become "no end". Setting such a value when the end is already
                // MaxValue is not counted as a change. This keeps the sentinel check in
                // IsActiveNow reliable.
                if (value != _scheduleEnd && !(value.Year == 9999 && _scheduleEnd == DateTime.MaxValue))
                {
                    if (value.Year == 9999)
                    {
                        _scheduleEnd = DateTime.MaxValue;
                    }
                    else
                    {
                        _scheduleEnd = value;
                    }

                    IsChanged = true;
                }
            }
        }

        public bool IsActiveNow
        {
            get
            {
                // Bounds are compared with today's midnight, so a start at 09:00 today still reads
                // as later and the template stays inactive until tomorrow. An end at 15:00 today
                // keeps it active for the whole of today, because midnight is not later than
                // 15:00.
                if (_scheduleStart != DateTime.MinValue)
                {
                    if (DateTime.Now.Date < _scheduleStart)
                    {
                        return false;
                    }
                }

                if (_scheduleEnd != DateTime.MaxValue)
                {
                    if (DateTime.Now.Date > _scheduleEnd)
                    {
                        return false;
                    }
                }

                return _active;
            }
        }

        /// <summary>
        /// True only when a start date is set, that start is later than today, and Active is on; an
        /// unscheduled or already-started template returns false.
        /// </summary>
        private bool WillBecomeActive
        {
            get
            {
                if (_scheduleStart != DateTime.MinValue)
                {
                    if (_scheduleStart > DateTime.Now.Date)
                    {
                        return _active;
                    }
                }

                return false;
            }
        }

        public SerialisableGroupCollection EnabledGroups
        {
            get => _enabledGroups;
            set
            {
                // When both values are non-null, the contents are compared, so assigning an equal
                // collection stores the new instance without marking a change.
                if (_enabledGroups != null && value != null)
                {
                    var changed = !SerialisableGroupCollection.Equal(_enabledGroups, value);

                    _enabledGroups = value;
                    // Uses |= so an earlier pending change is not cleared when the new groups
                    // happen to match.
                    IsChanged |= changed;
                }
                else if (_enabledGroups != null || value != null)
                {
                    // Going from null to a collection, or back, always counts as a change; null to
                    // null does nothing.
                    _enabledGroups = value;
                    IsChanged = true;
                }
            }
        }

        public bool EnabledForAllGroups
        {
            get => EnabledGroups == null || EnabledGroups.Count == 0;
        }

        public string AppendTo
        {
            get => _appendTo;
            set
            {
                if (value != _appendTo)
                {
                    _appendTo = value;
                    IsChanged = true;
                }
            }
        }

        protected override void WriteExtendedProperties(XmlWriter writer)
        {
            writer.WriteElementString("Active", Active);
            writer.WriteElementString("ScheduleStart", (DateTime?)ScheduleStart, true);
            writer.WriteElementString("ScheduleEnd", (DateTime?)ScheduleEnd, true);
            writer.WriteElementString("AppendTo", AppendTo, true);

            // With no groups set, the EnabledGroups element is left out entirely.
            if (EnabledGroups != null)
            {
                EnabledGroups.Serialise(writer, "EnabledGroups");
            }

            base.WriteExtendedProperties(writer);
        }

        protected override void PopulateFromLegacy(SettingCollection settings)
        {
            base.PopulateFromLegacy(settings);

            // Values go through the setters, so missing settings fall back to the same sentinels
            // as the fields, year-9999 ends are normalised, and each differing value marks the
            // object changed.
            Active = GetValueFromSetting(settings, "ACTIVE", true);
            ScheduleStart = GetValueFromSetting(settings, "SCHEDULE_START", DateTime.MinValue);
            ScheduleEnd = GetValueFromSetting(settings, "SCHEDULE_END", DateTime.MaxValue);
            AppendTo = GetValueFromSetting<string>(settings, "APPEND_TO", null);
        }

        protected override Template ClonePropertiesFrom(ITemplate source)
        {
            // A source that is not appendable leaves these properties at their current values;
            // only the base properties are copied.
            if (source is AppendableTemplate appendableSource)
            {
                Active = appendableSource.Active;
                AppendTo = appendableSource.AppendTo;
                ScheduleStart = appendableSource.ScheduleStart;
                ScheduleEnd = appendableSource.ScheduleEnd;
                EnabledGroups = SerialisableGroupCollection.CloneIfDefined(appendableSource.EnabledGroups);
            }

            return base.ClonePropertiesFrom(source);
        }

        public bool IsAppendedTo(Template template)
        {
            var deployTo = false;

            // Only Signature targets can match; any other template type returns false.
            if (template is Signature signature)
            {
                if (IsAppendedToAllSignatures)
                {
                    deployTo = true;
                }
                else
                {
                    var appendToIdentifiers = GetAppendedToIdentifiers();

                    // A null identifier list means no signature matches.
                    if (appendToIdentifiers != null)
                    {
                        deployTo = appendToIdentifiers.Any(c => c.Equals(signature.Id));
                    }
                }
            }

            return deployTo;
        }

        internal void UpdateInUseBy(ICollection<TopLevelTemplate> topLevelTemplates, bool includeFutureDatedTemplates)
        {
            // An inactive template gets a null _inUseBy, while an active one always gets a list,
            // which is empty when it is outside its window.
            if (Active)
            {
                var inUseBy = new List<TemplateUser>();

                var currentlyActive = IsActiveNow;
                if (!currentlyActive)
                {
                    if (includeFutureDatedTemplates)
                    {
                        // With includeFutureDatedTemplates set, a template whose start is after
                        // today counts as in use. An expired template, or one with no start date,
                        // still does not.
                        currentlyActive = WillBecomeActive;
                    }
                }

                if (currentlyActive)
                {
                    // Fetched once before the loop and reused for every template.
                    var appendedToIdentifiers = GetAppendedToIdentifiers();
                    foreach (var template in topLevelTemplates)
                    {
                        var deployTo = IsAppendedToAllSignatures;

                        if (!deployTo)
                        {
                            if (appendedToIdentifiers != null)
                            {
                                deployTo = appendedToIdentifiers.Contains(template.Id);
                            }
                        }

                        if (deployTo)
                        {
                            // A target whose IsInUse is null or false is left out, so a user is
                            // listed only when the signature it is appended to is itself deployed.
                            deployTo &= template.IsInUse.GetValueOrDefault();
                        }

                        if (deployTo)
                        {
                            var user = new TemplateUser(template);
                            inUseBy.Add(user);
                        }
                    }
                }

                _inUseBy = inUseBy;
            }
            else
            {
                _inUseBy = null;
            }
        }
    }
}
