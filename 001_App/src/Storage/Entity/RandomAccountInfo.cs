/*
 * Maps the persistent RandomAccountInfo table, whose integer Id key defaults to the UTC Unix time
 * in milliseconds when the object is created.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table("RandomAccountInfo")]
    internal class RandomAccountInfo
    {
        [Column("RandomAccount", TypeName = "TEXT")]
        public string RandomAccount { set; get; }

        [Key]
        [Column("Id", TypeName = "INTEGER")]
        public long Id { set; get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
