/*
 * Maps the persistent SessionCache table, which stores one text SessionKey for each SessionId
 * primary key.
 */
using System.ServiceProcess;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace App.Storage.Entity
{
    [Table("SessionCache")]
    internal class SessionCache
    {
        [Key]
        [Column("SessionId", TypeName = "TEXT")]
        public string SessionId { set; get; }

        [Column("SessionKey", TypeName = "TEXT")]
        public string SessionKey { set; get; }
    }
}
