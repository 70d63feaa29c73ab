/*
 * Flat row shape for the stats CSV, built from either a normal or an interrupted log entry. Each
 * CreateFrom overload copies the fields the two sources share. It fills the one field its source
 * lacks with an Unknown enum value, so every row has all eight columns. CsvHelper takes column
 * order from Index and header text from Name, and these header names differ from the property
 * names.
 */
using CsvHelper.Configuration.Attributes;
using System;
using syriRia.eTerminalService.ExternalAPI;

namespace syriRia.eTerminalService.Plugin.Stats.VelteLio
{
    public class CSVEntry
    {
        /// <summary>
        /// A normal entry has no interruption reason, so its ErrorReason column is Unknown.
        /// </summary>
        public static CSVEntry CreateFrom(ETerminalLogEntry logEntry) 
            => new CSVEntry() 
                {
                    CreateDate = logEntry.CreateDate,
                    EntryKind = logEntry.EntryKind,
                    Satisfaction = logEntry.Satisfaction,
                    Age = logEntry.Age,
                    Sex = logEntry.Sex,
                    Examination = logEntry.Examination,
                    MedicalPracticeId = logEntry.MedicalPracticeId,
                    InterruptionReason = InterruptionReasonEnum.Unknown
                };

        /// <summary>
        /// An interrupted entry has no satisfaction value, so its FeedbackReason column is Unknown.
        /// </summary>
        public static CSVEntry CreateFrom(ETerminalInterruptedLogEntry logEntry) 
            => new CSVEntry() 
                {
                    CreateDate = logEntry.CreateDate,
                    EntryKind = logEntry.EntryKind,
                    Satisfaction = SatisfactionEnum.Unknown,
                    Age = logEntry.Age,
                    Sex = logEntry.Sex,
                    Examination = logEntry.Examination,
                    MedicalPracticeId = logEntry.MedicalPracticeId,
                    InterruptionReason = logEntry.InterruptionReason
                };

        /// <summary>
        /// A header is written only when a file is created. Changing an Index or Name therefore
        /// leaves existing files with their old header above rows in the new layout.
        /// </summary>
        [Index(0)]
        [Name("CreationDate")]
        public DateTime CreateDate { get; set; }

        [Index(1)]
        [Name("AppEntry")]
        public EntryKindEnum EntryKind { get; set; }

        [Index(2)]
        [Name("ErrorReason")]
        public InterruptionReasonEnum InterruptionReason { get; set; }
        
        [Index(3)]
        [Name("FeedbackReason")]
        public SatisfactionEnum Satisfaction { get; set; }
        
        [Index(4)]
        [Name("PatientAge")]
        public int Age { get; set; }
        
        [Index(5)]
        [Name("PatientSex")]
        public SexEnum Sex { get; set; }

        [Index(6)]
        [Name("PatientExamination")]
        public string? Examination { get; set; }

        [Index(7)]
        [Name("MedicalPracticeId")]
        public string MedicalPracticeId { get; set; }
    }
}
