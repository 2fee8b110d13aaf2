/*
 * A sqlite-net table row; its auto-increment primary key ID is assigned by SQLite when the row is
 * inserted.
 */
using SQLite;
using System;

namespace ApprovalCenter.Model
{
    public class TodoItem
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Name { get; set; }
        public string AppIcon { get; set; }
        public DateTime ModifiedDate { get; set; }
        public bool Done { get; set; }
    }
}
