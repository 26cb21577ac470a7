/*
 * Maps the persistent TrustRingKeyInfo table: rows keyed by an integer Id that hold key, domain,
 * SsoId, random-account, certificate and region text, all read and written through SqlHelper.
 */
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table(name: "TrustRingKeyInfo")]
    internal class TrustRingKeyInfo
    {
        //key
        [Key]
        [Column("Id", TypeName = "INTEGER")]
        public long Id { set; get; }
        [Column("KeyId", TypeName = "TEXT")]
        public string KeyId { set; get; }
        [Column("Domain", TypeName = "TEXT")]
        public string Domain { set; get; }      
        [Column("SsoId", TypeName = "TEXT")]
        public string SsoId { set; get; }
        [Column("RandomAccount", TypeName = "TEXT")]
        public string RandomAccount { set; get; }      
        [Column("Cert", TypeName = "TEXT")]
        public string Cert { set; get; }
        [Column("Region", TypeName = "TEXT")]
        public string Region { set; get; }  
    }
}
