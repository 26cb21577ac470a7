/*
 * Maps the AccountCache table of the persistent database: one row per text KeyId, its primary key,
 * with text Domain, SsoId, Region and CertForVerification columns that SqlHelper turns into SQL.
 */
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table("AccountCache")]
    internal class AccountCache
    {
        [Key]
        [Column("KeyId", TypeName = "TEXT")]
        public string KeyId { set; get; }

        [Column("Domain", TypeName = "TEXT")]
        public string Domain { set; get; }

        [Column("SsoId", TypeName = "TEXT")]
        public string SsoId { set; get; }

        [Column("Region", TypeName = "TEXT")]
        public string Region { set; get; }

        [Column("CertForVerification", TypeName = "TEXT")]
        public string CertForVerification { set; get; }
    }    
}
