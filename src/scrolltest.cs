/*
 * Test scene driver for GameEngineSnapScrollView: fills it with a random number of PanelTeamNode
 * pages, scrolls on request and shows a running count of page changes with the current page's
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrolltest : MonoBehaviour
{
    public PanelTeamNode prefabTeamNode;
    public GameEngineSnapScrollView scrollViewSnap;
    public RectTransform content;
    public Text labelActivePage;
    public int pageChangeCount;

    public void Awake()
    {
        FillRandom();
		// Subscribed after FillRandom, so any page change raised during that first fill is not
		// counted.
		scrollViewSnap.onPageChange += OnPageChanged;
    }

    public void Fill(int count)
    {
        // Clears the old pages first, so each fill replaces the content.
        GameEngineMisc.DestroyChildGameObjects(content, true, true);
        for (int i = 0; i < count; ++i)
        {
            PanelTeamNode node = GameObject.Instantiate(prefabTeamNode.gameObject).GetComponent<PanelTeamNode>();
            node.labelTeamName.text = "Count " + (i + 1) + "/" + count;
            node.transform.SetParent(content, false);
        }
    }

    public void FillRandom()
    {
        // Random.Range with ints excludes the maximum, giving 0 to 16 pages; 0 leaves the view
        // empty.
        Fill(Random.Range(0, 17));
        scrollViewSnap.RebuildContent();
        scrollViewSnap.ScrollTo(0, false);
    }

    public void ScrollToPage(int index)
    {
        scrollViewSnap.ScrollTo(index, true);
    }

    public void ScrollToPageSlow(int index)
    {
        scrollViewSnap.ScrollTo(index, false);
    }

    public void OnPageChanged(int index, Transform transform)
    {
        pageChangeCount++;
        // Expects the new page to carry a PanelTeamNode.
        labelActivePage.text = string.Empty + pageChangeCount + ": " + transform.GetComponent<PanelTeamNode>().labelTeamName.text;
    }
}
