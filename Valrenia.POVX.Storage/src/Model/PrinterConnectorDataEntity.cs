/*
 * One row of the printers table per printer connection, holding a unique uid, a display name, the
 * full type name of the serializer that wrote it, and that serializer's byte payload.
 */
using Valrenia.POVX.Printers;
using SQLite;
using System.Xml.Serialization;

namespace Valrenia.POVX.Storage.Model
{
    [Table("printers")]
    public class PrinterConnectorDataEntity : BaseEntity
    {        
        [Column("uid"), NotNull, Unique, MaxLength(50)]
        public string Uid { get; set; }

        [Column("printer_name"), NotNull, MaxLength(50)]
        public string PrinterName { get; set; }

        /// <summary>
        /// PrinterConnectorsStorage matches this text against the FullName of IPrinterSerializer
        /// implementations, so a row whose name matches none of them is never turned back into a
        /// printer.
        /// </summary>
        [Column("serializer_type"), NotNull, MaxLength(100)]
        public string SerializerType { get; set; }

        [Column("printer_data")]
        public byte[] Data { get; set; }

        /// <summary>
        /// sqlite-net stores enums as integers unless they are marked otherwise.
        /// </summary>
        [Column("connection_type"), NotNull]
        public PrinterConnectionTypeEnum ConnectionType { get; set; } = PrinterConnectionTypeEnum.Undefined;

        public override string ToString()
        {
            return $"{PrinterName} Uid: [{Uid}]";
        }
    }
}
