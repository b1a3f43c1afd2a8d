/*
 * Builds and shows the challenge selection grid. InitializeChallenges destroys the existing items
 * and adds one ChallengeUIItem per non-null challenge, numbered from 1 in list order, then sizes
 * the scroll content to fit; clicking an item opens the info panel. While the panel is open,
 * Update hides the cross-promo every frame, and Hide shows it again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesPanel : MonoBehaviour
{
    public ChallengeInfoPanel ChallengeInfoPanel;
    public TextMeshProUGUI UnlockText;
    public RectTransform Content;
    public GameObject ItemPrefab;
    public List<ChallengeUIItem> ChallengeUIItems;
    public GridLayoutGroup GridLayoutGroup;
    [HideInInspector]
    public bool m_challanegesOpen;

    private void Update()
    {
        if (m_challanegesOpen) {
            DalmevanSauce.HideCrossPromo();
        }
    }

    public void InitializeChallenges(List<Challenge> challenges)
    {
        DeleteUIContent();

        if (challenges != null)
        {
            foreach (Challenge challenge in challenges)
            {
                if (challenge != null)
                {
                    Add(challenge);
                }
            }
        }

        AdjustContentSize();
    }

    public void DeleteUIContent()
    {
        foreach (var item in ChallengeUIItems)
        {
            Destroy(item.gameObject);
        }
        ChallengeUIItems.Clear();
    }

    public void Add(Challenge challenge)
    {
        var clone = GameObject.Instantiate(ItemPrefab, Content);
        var script = clone.GetComponent<ChallengeUIItem>();
        ChallengeUIItems.Add(script);
        script.Challenge = challenge;
        script.UpdateItem(ChallengeUIItems.Count);
    }

    public void Show()
    {
        int complete = Global.instance.challenges.GetCompletedChallengesCount();
        // Shows saved completions over the number of grid items, e.g. "4/12". The numerator counts
        // every stored UID, including any that aren't in this grid.
        UnlockText.text = complete.ToString() + "/" + ChallengeUIItems.Count;
        gameObject.SetActive(true);
        Global.instance.themes.Refresh();
        DalmevanSauce.HideCrossPromo();
        m_challanegesOpen = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        DalmevanSauce.ShowCrossPromo();
        m_challanegesOpen = false;
    }

    public void AdjustContentSize()
    {
        var padding = GridLayoutGroup.padding;
        var top = padding.top;
        var bottom = padding.bottom;
        var spacing = GridLayoutGroup.spacing.y;
        var fullRows = ChallengeUIItems.Count / 3;
        // Rows hold three items and are rounded up. Example: 7 items, 20 top and 20 bottom
        // padding, 10 spacing and 100 cell height give 3 rows, so 40 + 20 + 300 = 360. With 0
        // items the spacing term goes negative.
        var rows = ChallengeUIItems.Count % 3 == 0 ? fullRows : fullRows + 1;
        var total = top + bottom + (rows - 1) * spacing + rows * GridLayoutGroup.cellSize.y;

        GridLayoutGroup.enabled = false;
        Content.sizeDelta = new Vector2(Content.sizeDelta.x, total);
        GridLayoutGroup.enabled = true;
    }

    public void OnChallengeClicked(ChallengeUIItem item)
    {
        ChallengeInfoPanel.Show(item.Challenge);
    }
}
