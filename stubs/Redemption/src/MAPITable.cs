// Stand-in for Redemption (RDO over the MAPI profile; a COM library no registry serves): a MAPI table over a
// folder's items. Columns are property tags (or, late-bound, property names); the filter's restriction (property
// comparisons joined by AND/OR) is evaluated over the items' properties when Restrict is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

#if REDEMPTION64
namespace Redemption64CALBEREL
#else
namespace RedemptionCALBEREL
#endif
{
#if REDEMPTION64
    [ProgId("Redemption64CALBEREL.MAPITableCALBEREL")]
#else
    [ProgId("RedemptionCALBEREL.MAPITableCALBEREL")]
#endif
    public class MAPITable
    {
        private readonly RDOItems m_items;
        private List<Outlook.StandInItem> m_rows;
        private int m_position;

        internal MAPITable(RDOSession a_session, RDOItems a_items)
        {
            m_items = a_items;
            Filter = new TableFilter(this);
            m_rows = a_items.List.ToList();
        }

        /// <summary>The columns: property tags, or property names.</summary>
        public object Columns { get; set; }
        public TableFilter Filter { get; }
        public TableFilter filter => Filter;
        public int RowCount => m_rows.Count;

        public void GoToFirst() => m_position = 0;

        /// <summary>The next rows (at most Count), each the values of the columns; null at the end.</summary>
        public object GetRows(int Count)
        {
            var rows = m_rows.Skip(m_position).Take(Count).Select(Row).Cast<object>().ToArray();
            m_position += rows.Length;
            return rows.Length == 0 ? null : rows;
        }

        public object GetRow() => GetRows(1) is object[] rows ? rows[0] : null;

        internal void Restrict(Restriction a_restriction)
        {
            m_rows = m_items.List.Where(x => a_restriction == null || a_restriction.Matches(x)).ToList();
            m_position = 0;
        }

        private object[] Row(Outlook.StandInItem a_item)
        {
            var columns = Columns is string name ? new object[] { name } : ((IEnumerable)Columns).Cast<object>();
            return columns.Select(x => x is string property ? a_item.GetType().GetProperty(property)?.GetValue(a_item, null) : Tags.Value(a_item, Convert.ToInt32(x))).ToArray();
        }
    }

    public class TableFilter
    {
        private readonly MAPITable m_table;
        private Restriction m_restriction;

        internal TableFilter(MAPITable a_table)
        {
            m_table = a_table;
        }

        public _IRestriction SetKind(RestrictionKind Kind) => m_restriction = new Restriction(Kind);

        public void Restrict() => m_table.Restrict(m_restriction);

        public void Clear()
        {
            m_restriction = null;
            m_table.Restrict(null);
        }
    }

    public interface _IRestriction
    {
        RestrictionKind Kind { get; }
    }

    public interface IRestrictionOr : _IRestriction
    {
        _IRestriction Add(RestrictionKind Kind);
    }

    public interface IRestrictionAnd : _IRestriction
    {
        _IRestriction Add(RestrictionKind Kind);
    }

    [Guid("3D177BA8-BF8C-45E2-8CA2-20ACA6269A68")]
    public interface IRestrictionProperty : _IRestriction
    {
        PropsRelop relop { get; set; }
        int ulPropTag { get; set; }
        object lpProp { get; set; }
    }

    internal class Restriction : IRestrictionOr, IRestrictionAnd, IRestrictionProperty
    {
        private readonly List<Restriction> m_children = new List<Restriction>();

        public Restriction(RestrictionKind a_kind)
        {
            Kind = a_kind;
        }

        public RestrictionKind Kind { get; }
        public PropsRelop relop { get; set; }
        public int ulPropTag { get; set; }
        public object lpProp { get; set; }

        public _IRestriction Add(RestrictionKind Kind)
        {
            var child = new Restriction(Kind);
            m_children.Add(child);
            return child;
        }

        public bool Matches(Outlook.StandInItem a_item)
        {
            switch (Kind)
            {
                case RestrictionKind.RES_AND: return m_children.All(x => x.Matches(a_item));
                case RestrictionKind.RES_OR: return m_children.Any(x => x.Matches(a_item));
                case RestrictionKind.RES_NOT: return !m_children.All(x => x.Matches(a_item));
                case RestrictionKind.RES_EXIST: return Tags.Value(a_item, ulPropTag) != null;
                case RestrictionKind.RES_PROPERTY: break;
                default: throw new NotSupportedException(Kind.ToString());
            }
            object value = Tags.Value(a_item, ulPropTag);
            if (value == null)
                return false;
            int compare = value is string text ? string.Compare(text, Convert.ToString(lpProp), StringComparison.OrdinalIgnoreCase)
                : ((IComparable)value).CompareTo(Convert.ChangeType(lpProp, value.GetType()));
            switch (relop)
            {
                case PropsRelop.RELOP_LT: return compare < 0;
                case PropsRelop.RELOP_LE: return compare <= 0;
                case PropsRelop.RELOP_GT: return compare > 0;
                case PropsRelop.RELOP_GE: return compare >= 0;
                case PropsRelop.RELOP_EQ: return compare == 0;
                case PropsRelop.RELOP_NE: return compare != 0;
                default: throw new NotSupportedException(relop.ToString());
            }
        }
    }
}
