/*
 * Common base for sqlite-net rows: an auto-incremented integer key stored in column _id, plus
 * creation and update timestamps in UTC.
 */
using SQLite;
using System;

namespace Valrenia.POVX.Storage.Model
{
    public class BaseEntity
    {
        [PrimaryKey, AutoIncrement]
        [Column("_id")]
        public int Id { get; set; }

        [Column("created_at"), NotNull]
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        [Column("updated_at"), NotNull]
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
