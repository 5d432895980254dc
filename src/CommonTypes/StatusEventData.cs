/*
 * Carries one progress report from an engine to StatusEvent listeners, such as the console
 * installer, which prints its type, PDU name, step count, status and text.
 */
using System;

namespace IXVEVO.CommonTypes.CSI
{
    /// <summary>
    /// The progress of one PDU in an engine phase, sent with each StatusEvent.
    /// </summary>
    public class StatusEventData : EventArgs
    {
        public StatusEventData(StatusEventType eventType, string text, ReturnStatusType currentStatus, bool rebootRequired, string engineName, string pduName, int errorCode, int currentStep, int totalSteps)
        {
            EventType = eventType;
            Text = text;
            CurrentStatus = currentStatus;
            RebootRequired = rebootRequired;
            EngineName = engineName;
            PDUName = pduName;
            ErrorCode = errorCode;
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
        }

        public StatusEventType EventType { get; }
        /// <summary>
        /// Text, CurrentStatus and CurrentStep have setters and can change after construction; the
        /// other values stay as the constructor set them.
        /// </summary>
        public string Text { get; set; }
        public ReturnStatusType CurrentStatus { get; set; }
        public bool RebootRequired { get; }
        public string EngineName { get; }
        public string PDUName { get; }
        public int ErrorCode { get; }
        public int CurrentStep { get; set; }
        public int TotalSteps { get; }
    }
}
