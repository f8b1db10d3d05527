// Stand-in for Revit's Autodesk.Revit.Attributes.TransactionAttribute and TransactionMode (RevitAPI).
using System;

namespace Autodesk.Revit.Attributes
{
    /// <summary>How Revit wraps an external command in transactions.</summary>
    public enum TransactionMode
    {
        /// <summary>The command opens its own transactions.</summary>
        Manual,
    }

    /// <summary>Tells Revit the transaction mode of an external command class.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}
