/*
 * Maps one TrustRingKeyInfo row keyed by KeyId. A non-empty PublicKeySignature marks the own key,
 * while peer keys are stored with an empty one.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace App.Storage.Entity {
    [Table("TrustRingKeyInfo")]
    internal class TrustRingKeyInfo {
        [Key]
        [Column("KeyId", TypeName = "TEXT")]
        public string? KeyId { get; set; }
        [Column("PublicKey", TypeName = "TEXT")]
        public string? PublicKey { get; set; }
        [Column("PublicKeyVersion", TypeName = "INTEGER")]
        public long PublicKeyVersion { get; set; }
        [Column("PublicKeySignature", TypeName = "TEXT")]
        public string? PublicKeySignature { get; set; }
    }
}
