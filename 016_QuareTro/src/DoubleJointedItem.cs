/*
 * Pairs one stock item with the two joints that attach it and gives the pair value semantics. Two
 * values are equal only when the item and both joints match under their == operators. The explicit
 * conversion to T unwraps the item, and the formatted text shows "null" for any missing part.
 */
using System;

namespace QuareTro
{
    /// <summary>
    /// Struct holding a <see cref="StockPipe"/> compatible with other <see cref="StockItem"/> and the <see cref="Joint"/> admissible.
    /// </summary>
    [Serializable]
    public struct DoubleJointedItem<T> : IEquatable<DoubleJointedItem<T>>
        where T : StockItem
    {
        public T Item { get; }
        public Joint FirstJoint { get; }
        public Joint SecondJoint { get; }

        public DoubleJointedItem(T stockItem, Joint firstJoint, Joint secondJoint)
        {
            Item = stockItem;
            FirstJoint = firstJoint;
            SecondJoint = secondJoint;
        }

        public bool Equals(DoubleJointedItem<T> that)
            => Item == that.Item && FirstJoint == that.FirstJoint && SecondJoint == that.SecondJoint;
        public override bool Equals(object obj) => obj is DoubleJointedItem<T> that
                                                   && Item == that.Item && FirstJoint == that.FirstJoint && SecondJoint == that.SecondJoint;
        public override string ToString() => $"{(Item != null ? Item.ToString() + " - " : "null ")}"
                                             + $" | {(FirstJoint != null ? FirstJoint.ToString() + " - " : "null")}"
                                             + $" | {(SecondJoint != null ? SecondJoint.ToString() + " - " : "null")}";
        /// <summary>
        /// Only Item and FirstJoint feed the hash, and a null part counts as 0. Values equal under
        /// Equals agree on all three parts, so they still hash alike. Values that differ only in
        /// SecondJoint collide.
        /// </summary>
        public override int GetHashCode()
        {
            var itemHashCode = Item != null ? Item.GetHashCode() : 0;
            var jointHashCode = FirstJoint != null ? FirstJoint.GetHashCode() : 0;
            return itemHashCode ^ jointHashCode;
        }

        public static explicit operator T(DoubleJointedItem<T> value) => value.Item;
        public static bool operator ==(DoubleJointedItem<T> v1, DoubleJointedItem<T> v2) => v1.Equals(v2);
        public static bool operator !=(DoubleJointedItem<T> v1, DoubleJointedItem<T> v2) => !v1.Equals(v2);
    }
}
