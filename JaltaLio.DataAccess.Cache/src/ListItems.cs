/*
 * Generic row types for list and combo data. Each class takes all its values in the constructor,
 * in the same order as its properties, and keeps them in settable auto-properties, so a value can
 * still change after the item is built. The type parameters let one class serve different column
 * types, such as int or string ids. Only IdNameItem defines value equality; the other classes use
 * reference equality, so Distinct keeps every instance of them.
 */
using System.Collections.Generic;

namespace JaltaLio.Common
{
    /// <summary>
    /// Row items of the list and combo box data sets: ToDataSet makes one column per property, in
    /// the order written here.
    /// </summary>
    public class IdNameItem<TId, TName>
    {
        public IdNameItem(TId id, TName name)
        {
            Id = id;
            Name = name;
        }

        public TId Id { get; set; }
        public TName Name { get; set; }

        // Equal by value, so Distinct drops repeated entries.
        public override bool Equals(object obj)
        {
            // Any other type, including an IdNameItem with other type arguments, or null, gives
            // false. Both parts compare with the default comparer, so two null names count as
            // equal.
            var item = obj as IdNameItem<TId, TName>;
            return item != null && EqualityComparer<TId>.Default.Equals(Id, item.Id) && EqualityComparer<TName>.Default.Equals(Name, item.Name);
        }

        public override int GetHashCode()
        {
            // Agrees with Equals: equal items always give equal hashes. Example: Id 2 (an int
            // hashes to itself) and a name hash h give 62 + h.
            return EqualityComparer<TId>.Default.GetHashCode(Id) * 31 + EqualityComparer<TName>.Default.GetHashCode(Name);
        }
    }

    public class CheckedListItem<TId, TName, TChecked>
    {
        public CheckedListItem(TId id, TName name, TChecked isChecked)
        {
            Id = id;
            Name = name;
            Checked = isChecked;
        }

        public TId Id { get; set; }
        public TName Name { get; set; }
        public TChecked Checked { get; set; }
    }

    public class IdLabelFlagItem<TId, TLabel, TDisabled>
    {
        public IdLabelFlagItem(TId id, TLabel label, TDisabled disabled)
        {
            Id = id;
            Label = label;
            Disabled = disabled;
        }

        public TId Id { get; set; }
        public TLabel Label { get; set; }
        public TDisabled Disabled { get; set; }
    }

    public class OrderedReasonItem<TId, TLabel, TOrderNum, TDisabled>
    {
        public OrderedReasonItem(TId id, TLabel label, TOrderNum orderNum, TDisabled disabled)
        {
            Id = id;
            Label = label;
            OrderNum = orderNum;
            Disabled = disabled;
        }

        public TId Id { get; set; }
        public TLabel Label { get; set; }
        public TOrderNum OrderNum { get; set; }
        public TDisabled Disabled { get; set; }
    }

    public class ColoredReasonItem<TId, TLabel, TOrderNum, TDisabled, TColor>
    {
        public ColoredReasonItem(TId id, TLabel label, TOrderNum orderNum, TDisabled disabled, TColor color)
        {
            Id = id;
            Label = label;
            OrderNum = orderNum;
            Disabled = disabled;
            Color = color;
        }

        public TId Id { get; set; }
        public TLabel Label { get; set; }
        public TOrderNum OrderNum { get; set; }
        public TDisabled Disabled { get; set; }
        public TColor Color { get; set; }
    }

    public class TemplateListItem<TId, TTemplateName, TDisplayName, TDisabled>
    {
        public TemplateListItem(TId id, TTemplateName templateName, TDisplayName displayName, TDisabled disabled)
        {
            Id = id;
            TemplateName = templateName;
            DisplayName = displayName;
            Disabled = disabled;
        }

        public TId Id { get; set; }
        public TTemplateName TemplateName { get; set; }
        public TDisplayName DisplayName { get; set; }
        public TDisabled Disabled { get; set; }
    }

    public class TemplateCheckItem<TId, TChecked, TName, TDisabled>
    {
        public TemplateCheckItem(TId id, TChecked isChecked, TName name, TDisabled disabled)
        {
            Id = id;
            Checked = isChecked;
            Name = name;
            Disabled = disabled;
        }

        public TId Id { get; set; }
        public TChecked Checked { get; set; }
        public TName Name { get; set; }
        public TDisabled Disabled { get; set; }
    }
}
