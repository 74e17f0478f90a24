// Stand-in for PetaPoco's mapping attributes, written from Agility's models.
using System;

namespace PetaPoco
{
    /// <summary>The table a class maps to; without it the class name is used.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableNameAttribute : Attribute
    {
        public TableNameAttribute(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>The auto-increment primary key column; without it "Id" is used.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrimaryKeyAttribute : Attribute
    {
        public PrimaryKeyAttribute(string value) { Value = value; }
        public string Value { get; }
    }

    /// <summary>Only properties marked as columns are mapped.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ExplicitColumnsAttribute : Attribute
    {
    }

    /// <summary>A column read from queries but never written by Insert or Update.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ResultColumnAttribute : Attribute
    {
    }

    /// <summary>A property that is never mapped to a column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
