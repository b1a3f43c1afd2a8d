/*
 * Builds the theme picker grid. InitializeThemes clears old items and instantiates one item per
 * theme that is neither work in progress nor excluded by its A/B test, then sizes the scroll
 * content to fit. UpdatePanel refreshes the items and the unlocked count. OnThemeClicked either
 * applies an unlocked theme through the selector on Global.instance or opens a buy or locked
 * panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThemesPanel : MonoBehaviour
{
    public TextMeshProUGUI UnlockText;
    public RectTransform Content;
    public GameObject ItemPrefab;
    public List<ThemePanelItem> ThemeItems;
    public GridLayoutGroup GridLayoutGroup;

    public void InitializeThemes(List<Theme> themes)
    {
        DeleteUIContent();

        if (themes != null) {
            foreach (var theme in themes)
            {
                if (theme.IsWorkInProgress) {
                    continue;
                }
                if (theme.UseABTest && !Global.UseAB(theme.ABTestName)) {
                    continue;
                }
                Add(theme);
            }
        }

        AdjustContentSize();
    }

    public void DeleteUIContent()
    {
        // Items are destroyed and the list cleared, so InitializeThemes can run again without
        // duplicates.
        foreach (var item in ThemeItems)
        {
            Destroy(item.gameObject);
        }
        ThemeItems.Clear();
    }

    public void Add(Theme theme)
    {
        var itemGO = Instantiate(ItemPrefab, Content);
        var item = itemGO.GetComponent<ThemePanelItem>();
        ThemeItems.Add(item);

        item.Theme = theme;
        // Each item is refreshed against the current theme clone right after creation.
        item.UpdateItem(Global.instance.themes.GetCurrentTheme());
    }

    public void AdjustContentSize()
    {
        int top = GridLayoutGroup.padding.top;
        int bottom = GridLayoutGroup.padding.bottom;
        float vertTotalSpacing = GridLayoutGroup.spacing.y;
        int itemCount = ThemeItems.Count;
        // Assumes three columns, so rows are items/3 rounded up. For example, 7 items give 3 rows
        // and a height of top + bottom + 2 spacings + 3 cell heights.
        int numOfRows = itemCount/3;
        numOfRows = (itemCount % 3 == 0 ? numOfRows : numOfRows + 1);
        float height = top + bottom + (numOfRows -1) * vertTotalSpacing + numOfRows * GridLayoutGroup.cellSize.y;
        // Re-enabling the layout group marks it for a rebuild with the new content height.
        GridLayoutGroup.enabled = false;
        Content.sizeDelta = new Vector2(Content.sizeDelta.x, height);
        GridLayoutGroup.enabled = true;
    }

    public void UpdatePanel()
    {
        var currentTheme = Global.instance.themes.GetCurrentTheme();
        int unlockCount = 0;
        foreach (var item in ThemeItems)
        {
            if (Global.instance.themes.ThemeUnlocked(item.Theme))
            {
                unlockCount++;
            }
            item.UpdateItem(currentTheme);
        }
        // Shown as unlocked/total, e.g. "5/12", counting only the items in this panel.
        UnlockText.text = unlockCount + "/" + ThemeItems.Count;
    }

    public void OnThemeClicked(ThemePanelItem item)
    {
        Debug.Log("Theme button clicked for " + item.Theme.ThemeName);

        if (Global.instance.themes.ThemeUnlocked(item.Theme))
        {
            Global.instance.themes.SetTheme(item.Theme);

            foreach (var themeItem in ThemeItems)
            {
                // Only the clicked item keeps its selection glow.
                themeItem.SelectGlow.enabled = (item == themeItem);
                themeItem.UpdateItem(Global.instance.themes.GetCurrentTheme());
            }
        } else
        {
            // Players in either cohort get the buy panel, and everyone else sees the locked panel.
            if (Global.UseAB(PlayerCohorts.InGameCurrency) || Global.UseAB(PlayerCohorts.ChallengesAndRewards))
            {
                GameManager.instance.GUIMan.DisplayThemeBuyPanel(item.Theme);
            } else {
                Debug.Log("Calling Show theme locked UI");
                GameManager.instance.GUIMan.DisplayThemeLockedPanel(item.Theme);
            } 
        }
    }
}
