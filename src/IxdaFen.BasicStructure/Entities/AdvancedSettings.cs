/*
 * Row shape for the AdvancedSettings table, filled column for column by the data controller's
 * SELECT * queries; Options is a plain string and Id is marked [Key].
 */
using System;
using System.ComponentModel.DataAnnotations;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class AdvancedSettings
    {
        public AdvancedSettings()
        {
        }

        [Key] public Guid Id { get; set; }

        public string Name { get; set; }

        public TypeAdvancedSetting Type { get; set; }

        public bool Enabled { get; set; }

        public string Options { get; set; }
    }
}
