/*
 * Builds a categorised instruction palette from an XML text asset. OnLoadData parses
 * Instruction/Category elements into OutlineItem objects, each holding string triples.
 * LoadItemList then fills one tab label and one sub-list per category with localized names and
 * tooltips. Choosing a tab makes that category's list the active outlineList. Picking, the insert
 * button, double-click and drag-and-drop then all act on the visible category and pass the
 * instruction key to the workspace.
 */
using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds one category from the XML: its key and the string triples belonging to it.
/// </summary>
public class OutlineItem
{
    public string Category { get; protected set; }
    public System.Collections.Generic.List<string[]> Items { get; protected set; }

    public OutlineItem(string category)
    {
        Category = category;
        Items = new System.Collections.Generic.List<string[]>();
    }

    public void Add(string[] t)
    {
        Items.Add(t);
    }
}

public class InstructionOutLineWindow : OutLineWindowBase
{
    public System.Collections.Generic.List<OutlineItem> outlineItems = new System.Collections.Generic.List<OutlineItem>();
    public UITabButtonGroup categoryGroup;
    public UIList3[] subInstructionList;
    public UICommonButton insertButton;
    public TextAsset asset;

    public override void OnLoadData()
    {
        base.OnLoadData();

        if (asset == null) return;

        var xmldoc = new XmlDocument();

        // A malformed asset is logged and otherwise skipped. Categories parsed before the failure
        // stay in outlineItems.
        try
        {
            var stringReader = new System.IO.StringReader(asset.text);
            xmldoc.Load(XmlReader.Create(stringReader));
            LoadData(xmldoc);

        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }

        if (Application.isPlaying)
        {
            LoadItemList();
        }
    }

    public override void OnRegisterEvent()
    {
        base.OnRegisterEvent();

        var workSpace = GUIMain.programWindow.workspaceWindow;

        onDragItem = (item) =>
        {
            workSpace.CloneInstructionBlock(item);
        };

        onDragging = (mouse) =>
        {
            workSpace.FollowLineFocus();
        };

        onDropItem = (item) =>
        {
            workSpace.InsertInstructionOnDrop(item);
        };

        if (insertButton != null)
        {
            insertButton.onClick = () =>
            {
                if (!this.outlineList.IsPicked) return;

                var key = this.outlineList.PickedLast.GetData<string>((int)Index.Instruction.Command);
                workSpace.InsertInstructionOnDoubleClick(key);
            };
        }

        for (int i = 0; i < subInstructionList.Length; i++)
        {
            // Copied per iteration so each handler keeps its own list index rather than the final
            // loop value.
            var ii = i;
            subInstructionList[ii].onPick += item =>
            {
                if (!subInstructionList[ii].IsPicked) return;
                OpenTutorial(subInstructionList[ii].PickedLast.CachedTransform);
            };

            subInstructionList[ii].onDoublePick += item =>
            {
                if (!subInstructionList[ii].IsPicked) return;

                var key = item.GetData<string>((int)Index.Instruction.Command);
                GUIMain.programWindow.workspaceWindow.InsertInstructionOnDoubleClick(key);
            };
        }

        categoryGroup.onTab += idx =>
        {
            if (idx > -1)
            {
                // Switches the base window's outlineList to the chosen category, so any code
                // reading outlineList uses this list.
                outlineList = subInstructionList[idx];
                OpenTutorial(outlineList.PickedLast.CachedTransform);
            }
        };
    }

    public override void Open()
    {
        base.Open();

        this.outlineList.KeyFocus();
    }

    protected void LoadData(XmlDocument xmldoc)
    {
        // Expects a root Instruction element with Category children that carry a key attribute.
        // Each Category holds Type elements with key, ui and tooltip attributes. A missing
        // attribute throws and ends parsing.
        var itemList = xmldoc.SelectNodes("Instruction/Category");

        if (itemList != null)
        {
            foreach (XmlElement item in itemList)
            {
                var subItemList = item.SelectNodes("Type");
                var categoryName = item.Attributes["key"].Value;
                var outlineItem = new OutlineItem(categoryName);

                foreach (XmlElement subItem in subItemList)
                {
                    var key = subItem.Attributes["key"].Value;
                    var ui = subItem.Attributes["ui"].Value;
                    var tooltip = subItem.Attributes["tooltip"].Value;

                    // Order matters: index 0 is the command key, 1 the display-name key and 2 the
                    // tooltip key.
                    outlineItem.Add(new string[] { key, ui, tooltip });
                }
                outlineItems.Add(outlineItem);
            }
        }
    }

    protected override void LoadItemList()
    {
        // Categories, tabs and sub-lists are matched by position, so category i of the XML fills
        // tab i and sub-list i.
        for (var i = 0; i < outlineItems.Count; i++)
        {
            var o = outlineItems[i];

            categoryGroup.tabList[i].label.text = Localization.Instance.Get(o.Category);

            subInstructionList[i].Clear();

            for (int j = 0; j < o.Items.Count; j++)
            {
                var item = o.Items[j];

                DataListItem l_item = new DataListItem((int)Index.Instruction.Count);
                // The localized name is shown, while the raw key is kept in Command for insertion.
                l_item.attributes[(int)Index.Instruction.Name] = Localization.Instance.Get(item[1]);
                l_item.attributes[(int)Index.Instruction.Command] = item[0];

                subInstructionList[i].AddItem();
                subInstructionList[i].Bind(j, l_item);

                subInstructionList[i].items[j].IsEnabled = true;
                subInstructionList[i].items[j].tooltipText = Localization.Instance.Get(item[2]);
            }

            subInstructionList[i].UpdateItems(0, UIItemsRootControl.AutoFocus.PickAndFocused);
        }
    }

    private void _UpdateCategoryShape(UIItemBase categoryItem)
    {
        // Disabled items get a left-aligned label at x = label scale minus half the background
        // width; for example, 20 - 200 * 0.5 = -80.
        if (!categoryItem.IsEnabled)
        {
            categoryItem.label.pivot = UIWidget.Pivot.Left;
            categoryItem.label.CachedTransform.localPosition =
                new Vector3(categoryItem.label.CachedTransform.localScale.x - (categoryItem.background.CachedTransform.localScale.x * 0.5f), categoryItem.label.CachedTransform.localPosition.y, categoryItem.label.CachedTransform.localPosition.z);
        }
        else
        {
            // Enabled items are centered, and their shape callback is removed.
            categoryItem.onUpdateShape = null;
            categoryItem.label.pivot = UIWidget.Pivot.Center;
            categoryItem.label.CachedTransform.localPosition =
                new Vector3(0, 0, categoryItem.label.CachedTransform.localPosition.z);
        }
    }
}
