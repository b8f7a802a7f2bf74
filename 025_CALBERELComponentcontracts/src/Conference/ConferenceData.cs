/*
 * Carries one conference between callers of IConferenceProxy and its implementations: each proxy
 * task takes a ConferenceData and hands one back inside a ConferenceProxyResult. The constructor
 * gives every property except DialInData and ActivationDeltaPre a start value, so a fresh instance
 * can be read and its two collections filled without null checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Component.contracts.Conference
{
    public class ConferenceData
    {
        public ATGuid MeetingId { get; set; }
        public ATGuid OwnerGuid { get; set; }
        public ATTSetupConferenceSender Sender { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime ExpectedEndTime { get; set; }
        public string ConferenceNr { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Not assigned by the constructor, so it stays null until a caller sets it.
        /// </summary>
        public ATTConferenceDialInData DialInData { get; set; }
        /// <summary>
        /// Not assigned by the constructor; as an int it starts at 0.
        /// </summary>
        public int ActivationDeltaPre { get; set; }
        public string Location { get; set; }
        public CultureInfo Culture { get; set; }
        public string PIN { get; set; }
        public string MasterPIN { get; set; }
        public List<ATTSetupConferenceMember> Members { get; set; }
        public string XMPPAddress { get; set; }
        public string GatewayName { get; set; }
        public ConferenceInviterData InviterData { get; set; }
        /// <summary>
        /// In other format. Just for Outlook add-in code visibility.
        /// </summary>
        public ATArrayList Receipients { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsOrganizer { get; set; }
        public string DialInId { get; set; }
        public bool IsModerator { get; set; }
        public bool IsStarted { get; set; }
        public bool IsActive { get; set; }
        public string EntryId { get; set; }

        public ConferenceData()
        {
            this.MeetingId = ATGuid.EmptyGuid();
            this.OwnerGuid = ATGuid.EmptyGuid();
            this.Sender = ATTSetupConferenceSender.Other;
            // new DateTime() is DateTime.MinValue, so an untouched StartTime or ExpectedEndTime
            // compares earlier than any real time.
            this.StartTime = new DateTime();
            this.ExpectedEndTime = new DateTime();
            this.ConferenceNr = string.Empty;
            this.Subject = string.Empty;
            this.Location = "XPhone-Besprechung";
            // A neutral German culture, not the current thread culture; a caller that needs
            // another language has to set Culture itself.
            this.Culture = new CultureInfo("de");
            this.PIN = string.Empty;
            this.MasterPIN = string.Empty;
            this.XMPPAddress = string.Empty;
            this.GatewayName = string.Empty;
            this.InviterData = new ConferenceInviterData();
            // Receipients and Members both start empty and are filled independently; nothing here
            // keeps the two in step.
            this.Receipients = new ATArrayList();
            this.Members = new List<ATTSetupConferenceMember>();
            this.IsRecurring = false;
            this.IsOrganizer = false;
            this.DialInId = string.Empty;
            this.IsModerator = false;
            this.IsStarted = false;
            this.IsActive = false;
            this.EntryId = string.Empty;
        }
    }
}
