namespace Independentsoft.Exchange
{
    /// <summary>
    /// The Item Class property value identifies the specialized type of an item, such as an IPM.Appointment item for an appointment. 
    /// </summary>
    public class ItemClass
    {
        /// <summary>
        /// Private so the class acts only as a holder of constant item-class names.
        /// </summary>
        private ItemClass()
        {

        }

        /// <summary>
        /// Journal
        /// </summary>
        public static readonly string Journal = "IPM.Activity";

        /// <summary>
        /// Appointment
        /// </summary>
        public static readonly string Appointment = "IPM.Appointment";

        /// <summary>
        /// Contact
        /// </summary>
        public static readonly string Contact = "IPM.Contact";

        /// <summary>
        /// DistributionList
        /// </summary>
        public static readonly string DistributionList = "IPM.DistList";

        /// <summary>
        /// Document
        /// </summary>
        public static readonly string Document = "IPM.Document";

        /// <summary>
        /// AppointmentOccurrenceException
        /// </summary>
        public static readonly string AppointmentOccurrenceException = "IPM.OLE.CLASS.{00061055-0000-0000-C000-000000000046}";
        
        /// <summary>
        /// Message
        /// </summary>
        public static readonly string Message = "IPM.Note";

        /// <summary>
        /// Notification
        /// </summary>
        public static readonly string Notification = "IPM.Note.IMC.Notification";

        /// <summary>
        /// OutOfOfficeTemplate
        /// </summary>
        public static readonly string OutOfOfficeTemplate = "IPM.Note.Rules.Oof.Template.Microsoft";

        /// <summary>
        /// Post
        /// </summary>
        public static readonly string Post = "IPM.Post";

        /// <summary>
        /// Note
        /// </summary>
        public static readonly string Note = "IPM.StickyNote";

        /// <summary>
        /// MessageRecall
        /// </summary>
        public static readonly string MessageRecall = "IPM.Outlook.Recall";

        /// <summary>
        /// MessageRecallReport
        /// </summary>
        public static readonly string MessageRecallReport = "IPM.Recall.Report";

        /// <summary>
        /// RuleReplyTemplate
        /// </summary>
        public static readonly string RuleReplyTemplate = "IPM.Note.Rules.ReplyTemplate.Microsoft";

        /// <summary>
        /// Report
        /// </summary>
        public static readonly string Report = "IPM.Report";

        /// <summary>
        /// Resend
        /// </summary>
        public static readonly string Resend = "IPM.Resend";

        /// <summary>
        /// MeetingCancellation
        /// </summary>
        public static readonly string MeetingCancellation = "IPM.Schedule.Meeting.Canceled";

        /// <summary>
        /// MeetingRequest
        /// </summary>
        public static readonly string MeetingRequest = "IPM.Schedule.Meeting.Request";

        /// <summary>
        /// DeclineMeetingResponse
        /// </summary>
        public static readonly string DeclineMeetingResponse = "IPM.Schedule.Meeting.Resp.Neg";

        /// <summary>
        /// AcceptMeetingResponse
        /// </summary>
        public static readonly string AcceptMeetingResponse = "IPM.Schedule.Meeting.Resp.Pos";

        /// <summary>
        /// TentativeMeetingResponse
        /// </summary>
        public static readonly string TentativeMeetingResponse = "IPM.Schedule.Meeting.Resp.Tent";

        /// <summary>
        /// Task
        /// </summary>
        public static readonly string Task = "IPM.Task";

        /// <summary>
        /// TaskRequestAccept
        /// </summary>
        public static readonly string TaskRequestAccept = "IPM.TaskRequest.Accept";

        /// <summary>
        /// TaskRequestDecline
        /// </summary>
        public static readonly string TaskRequestDecline = "IPM.TaskRequest.Decline";

        /// <summary>
        /// TaskRequest
        /// </summary>
        public static readonly string TaskRequest = "IPM.TaskRequest";

        /// <summary>
        /// TaskRequestUpdate
        /// </summary>
        public static readonly string TaskRequestUpdate = "IPM.TaskRequest.Update";
        
        /// <summary>
        /// DeliveryReport
        /// </summary>
        public static readonly string DeliveryReport = "REPORT.IPM.Note.DR";

        /// <summary>
        /// NonDeliveryReport
        /// </summary>
        public static readonly string NonDeliveryReport = "REPORT.IPM.Note.NDR";

        /// <summary>
        /// ReadReceipt
        /// </summary>
        public static readonly string ReadReceipt = "REPORT.IPM.Note.IPNRN";

        /// <summary>
        /// NonReadReceipt
        /// </summary>
        public static readonly string NonReadReceipt = "REPORT.IPM.Note.IPNNRN";
 
        /// <summary>
        /// ConflictResolutionMessage
        /// </summary>
        public static readonly string ConflictResolutionMessage = "IPM.Conflict.Resolution.Message";
        
        /// <summary>
        /// P772Message
        /// </summary>
        public static readonly string P772Message = "IPM.Note.P772";
        
        /// <summary>
        /// Rfc822MimeMessage
        /// </summary>
        public static readonly string Rfc822MimeMessage = "IPM.Note.RFC822.MIME";
 
        /// <summary>
        /// SecureMessage
        /// </summary>
        public static readonly string SecureMessage = "IPM.Note.Secure";
        
        /// <summary>
        /// SecureServiceReply
        /// </summary>
        public static readonly string SecureServiceReply = "IPM.Note.Secure.Service.Reply";
        
        /// <summary>
        /// SignedMessage
        /// </summary>
        public static readonly string SignedMessage = "IPM.Note.Secure.Sign";
        
        /// <summary>
        /// SMimeMessage
        /// </summary>
        public static readonly string SMimeMessage = "IPM.Note.SMIME";

        /// <summary>
        /// SMimeMultipartSignedMessage
        /// </summary>
        public static readonly string SMimeMultipartSignedMessage = "IPM.Note.SMIME.MultipartSigned";
        
        /// <summary>
        /// StorageQuotaWarning
        /// </summary>
        public static readonly string StorageQuotaWarning = "IPM.Note.StorageQuotaWarning";
        
        /// <summary>
        /// MessageRecallReportFailure
        /// </summary>
        public static readonly string MessageRecallReportFailure = "IPM.Recall.Report.Failure";
        
        /// <summary>
        /// MessageRecallReportSuccess
        /// </summary>
        public static readonly string MessageRecallReportSuccess = "IPM.Recall.Report.Success";

        /// <summary>
        /// ReportMessage
        /// </summary>
        public static readonly string ReportMessage = "IPM.Report";

        /// <summary>
        /// MessageRecallReportFailureNonDeliveryReport
        /// </summary>
        public static readonly string MessageRecallReportFailureNonDeliveryReport = "Report.IPM.Recall.Report.Failure.NDR";

        /// <summary>
        /// MeetingCancellationNonDeliveryReport
        /// </summary>
        public static readonly string MeetingCancellationNonDeliveryReport = "Report.IPM.Schedule.Meeting.Canceled.NDR";

        /// <summary>
        /// MeetingRequestDeliveryReport
        /// </summary>
        public static readonly string MeetingRequestDeliveryReport = "Report.IPM.Schedule.Meeting.Request.DR";

        /// <summary>
        /// MeetingRequestNonReadReceipt
        /// </summary>
        public static readonly string MeetingRequestNonReadReceipt = "Report.IPM.Schedule.Meeting.Request.IPNNRN";

        /// <summary>
        /// MeetingRequestReadReceipt
        /// </summary>
        public static readonly string MeetingRequestReadReceipt = "Report.IPM.Schedule.Meeting.Request.IPNRN";

        /// <summary>
        /// MeetingRequestNonDeliveryReport
        /// </summary>
        public static readonly string MeetingRequestNonDeliveryReport = "Report.IPM.Schedule.Meeting.Request.NDR";

        /// <summary>
        /// DeclineMeetingResponseNonDeliveryReport
        /// </summary>
        public static readonly string DeclineMeetingResponseNonDeliveryReport = "Report.IPM.Schedule.Meeting.Resp.Neg.NDR";

        /// <summary>
        /// AcceptMeetingResponseNonDeliveryReport
        /// </summary>
        public static readonly string AcceptMeetingResponseNonDeliveryReport = "Report.IPM.Schedule.Meeting.Resp.Pos.NDR";

        /// <summary>
        /// TentativeMeetingResponseNonDeliveryReport
        /// </summary>
        public static readonly string TentativeMeetingResponseNonDeliveryReport = "Report.IPM.Schedule.Meeting.Resp.Tent.NDR";

        /// <summary>
        /// TaskRequestAcceptNonDeliveryReport
        /// </summary>
        public static readonly string TaskRequestAcceptNonDeliveryReport = "Report.IPM.TaskRequest.Accept.NDR";

        /// <summary>
        /// TaskRequestDeclineNonDeliveryReport
        /// </summary>
        public static readonly string TaskRequestDeclineNonDeliveryReport = "Report.IPM.TaskRequest.Decline.NDR";

        /// <summary>
        /// TaskRequestNonDeliveryReport
        /// </summary>
        public static readonly string TaskRequestNonDeliveryReport = "Report.IPM.TaskRequest.NDR";

        /// <summary>
        /// TaskRequestUpdateNonDeliveryReport
        /// </summary>
		public static readonly string TaskRequestUpdateNonDeliveryReport = "Report.IPM.TaskRequest.Update.NDR";
    }
}
