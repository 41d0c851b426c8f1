/*
 * Holds one issue report: its type, log level, text description, creation time and an IsSync flag,
 * with no behaviour.
 */
using System;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class IssueReportModel
    {
        public Guid Id { get; set; }
        public IssueReportTypeEnum Type { get; set; }
        public IssueLogLevelEnum LogLevel { get; set; }
        public string Description { get; set; }
        public bool IsSync { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
