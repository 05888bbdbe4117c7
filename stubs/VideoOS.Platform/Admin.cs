// Stand-in for Milestone's MIP SDK (VideoOS.Platform.Admin, .RuleAction, .Background): what the
// Management Client and Event Server read from a plug-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Admin
{
    public enum Category
    {
        Server,
        Advanced
    }

    public enum ItemsAllowed
    {
        None,
        One,
        Many
    }

    public class SecurityAction
    {
        public SecurityAction(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }
        public string Name { get; }
    }

    public abstract class ItemManager
    {
        public abstract List<Item> GetItems(Item parentItem);

        public virtual Collection<EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            return new Collection<EventGroup>();
        }

        public virtual Collection<EventType> GetKnownEventTypes(CultureInfo culture)
        {
            return new Collection<EventType>();
        }
    }

    public class ItemNode
    {
        public ItemNode(Guid kind, Guid parentKind, string name, Image image, string namePlural, Image imagePlural,
            Category category, bool includeInExport, ItemsAllowed itemsAllowed, ItemManager itemManager, List<ItemNode> children)
        {
            Kind = kind;
            ParentKind = parentKind;
            Name = name;
            Image = image;
            NamePlural = namePlural;
            ImagePlural = imagePlural;
            Category = category;
            IncludeInExport = includeInExport;
            ItemsAllowed = itemsAllowed;
            ItemManager = itemManager;
            Children = children;
        }

        public Guid Kind { get; }
        public Guid ParentKind { get; }
        public string Name { get; }
        public Image Image { get; }
        public string NamePlural { get; }
        public Image ImagePlural { get; }
        public Category Category { get; }
        public bool IncludeInExport { get; }
        public ItemsAllowed ItemsAllowed { get; }
        public ItemManager ItemManager { get; }
        public List<ItemNode> Children { get; }
        public List<SecurityAction> SecurityActions { get; set; }
        public Icon MapIcon { get; set; }
        public ContextMenuStrip ContextMenu { get; set; }
    }
}

namespace VideoOS.Platform.RuleAction
{
    public class ActionElement
    {
        public string DefaultText { get; set; }
        public Collection<Guid> ItemKinds { get; set; }
    }

    public class ActionDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string SelectionText { get; set; }
        public string DescriptionText { get; set; }
        public ActionElement ActionItemKind { get; set; }
    }

    public abstract class ActionManager
    {
        public abstract Collection<ActionDefinition> GetActionDefinitions();

        public abstract void ExecuteAction(Guid actionId, Collection<FQID> actionItems, BaseEvent sourceEvent);
    }
}

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract List<EnvironmentType> TargetEnvironments { get; }
        public abstract void Init();
        public abstract void Close();
    }
}
