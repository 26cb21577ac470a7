/*
 * Maps the persistent CertInfo table, keyed by the text Region, with one row per region holding
 * integer Timestamp and Version values and two certificate text columns.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table("CertInfo")]
    internal class CertInfo
    {
        [Column("Timestamp", TypeName = "INTEGER")]
        public long Timestamp { set; get; }

        [Column("Version", TypeName = "INTEGER")]
        public long Version { set; get; }

        [Column("CertForVerification", TypeName = "TEXT")]
        public string CertForVerification { set; get; }

        [Column("CertForEncryption", TypeName = "TEXT")]
        public string CertForEncryption { set; get; }

        [Key]
        [Column("Region", TypeName = "TEXT")]
        public string Region { set; get; }
    }
}
