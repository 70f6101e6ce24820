/*
 * Shows one team's name, logo and Goal/Offense/Defense stats in a UI node and can switch it to a
 * locked look through SetLocked. Start does nothing unless teamDefinition is set before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamNode : MonoBehaviour
{

	[HideInInspector]	public TeamDefinition teamDefinition;

	public Text labelName;
	public Image logo;
	public Text stats;
	public Text locked;

	public bool isNodeLocked = false;

	// Use this for initialization
	void Start () 
	{
		if (teamDefinition == null)
			return;
	
		name = teamDefinition.nameTeam;
		labelName.text = teamDefinition.nameTeam.ToUpper();
		logo.sprite = teamDefinition.logo;

		stats.text = string.Format("Goal:{0}  Offense:{1}  Defense:{2}", teamDefinition.goal, teamDefinition.offense, teamDefinition.defense);

		SetLocked(isNodeLocked);
	}

	/// <summary>
	/// Locked shows the lock text and name and hides logo and stats; unlocked does the reverse, but
	/// the name stays visible when the logo has no sprite.
	/// </summary>
	public void SetLocked(bool showLocked)
	{
		locked.gameObject.SetActive(showLocked);
		labelName.gameObject.SetActive(showLocked);

		logo.gameObject.SetActive(!showLocked);
		stats.gameObject.SetActive(!showLocked);

		if (isNodeLocked != showLocked)
		{
			isNodeLocked = showLocked;
		}

		if (logo.GetComponent<Image>().sprite == null)
		{
			labelName.gameObject.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
