/*
 * One row of printers_data per stored value. PrinterDataStorage sets ContentType to the value
 * type's FullName and Content to the UTF-8 JSON of that value.
 */
using SQLite;
using System;

namespace Valrenia.POVX.Storage.Model
{
    [Table("printers_data")]
    public class PrinterDataEntity : BaseEntity
    {
        /// <summary>
        /// Defaults to a random Guid string until a caller assigns the owning printer's uid.
        /// </summary>
        [Column("printer_uid"), NotNull, MaxLength(50)]
        public string PrinterUid { get; set; } = Guid.NewGuid().ToString();

        [Column("uid"), NotNull, Unique, MaxLength(35)]
        public string Uid { get; set; } = Guid.NewGuid().ToString();

        [Column("content_id")]
        public string ContentId { get; set; } = "";

        [Column("content_type"), NotNull, MaxLength(100)]
        public string ContentType { get; set; }

        [Column("content")]
        public byte[] Content { get; set; }
    }
}
