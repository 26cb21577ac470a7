/*
 * Maps the GlobalUrlInfo table of the in-memory database: one Url and integer Version for each
 * RegionCode primary key.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table("GlobalUrlInfo")]
    internal class GlobalUrlInfo
    {
        [Column("Url", TypeName = "TEXT")]
        public string Url { set; get; }

        [Key]
        [Column("RegionCode", TypeName = "TEXT")]
        public string RegionCode { set; get; }

        [Column("Version", TypeName = "INTEGER")]
        public int Version { set; get; }
    }
}
