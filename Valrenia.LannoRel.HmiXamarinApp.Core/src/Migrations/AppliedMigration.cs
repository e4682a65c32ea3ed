using System;
using SQLite;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Migrations
{
    /// <summary>
    /// Record of an applied migration in the app's database.
    /// </summary>
    [Table("applied_migration")]
    public class AppliedMigration
    {
        [PrimaryKey]
        [Column("version")]
        public int Version { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("applied_at")]
        public DateTime AppliedAt { get; set; }
    }
}
