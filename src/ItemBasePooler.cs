/*
 * On each release, the pool returns a UIItemBase to deselected and enabled, and asks each label
 * row to reset its changable key.
 */
using UnityEngine;

public class ItemBasePooler : ItemPooler<UIItemBase>
{
    private const string resetChangableKeyMethod = "ResetChangableKey";

    public ItemBasePooler() { }

    protected override void OnAwake()
    {
        base.OnAwake();

        onReleaseObject +=
        (item) =>
        {
            item.SelectedState = SelectedState.Deselected;
            item.IsEnabled = true;

            for (int i = 0; i < item.AttributeCount; i++)
            {
                var row = item.GetRowWidget(i) as UILabel;
                // Rows that are not UILabel are skipped; DontRequireReceiver keeps a label lacking
                // ResetChangableKey from raising an error.
                if (row != null)
                    row.SendMessage(resetChangableKeyMethod, SendMessageOptions.DontRequireReceiver);
            }
        };
    }
}
