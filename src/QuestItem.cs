/*
 * One row in the rescue-quest list. SetQuest fills the label and stores the quest's id, mission,
 * level, floor and ownership. AcceptQuest opens a rescue prompt for quests that are not the
 * player's own. Confirming it runs StartQuest, which copies the quest into the quest controller
 * and starts the mission at its floor.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class QuestItem : MonoBehaviour {

	[SerializeField]
	private TextMeshProUGUI field;
	private int level;
	private int floor;
	private string mission;
	private string qid;
	private Button button;
	private TextMeshProUGUI buttonText;
	private bool mine;
	// Use this for initialization
	void Awake () {
		button = GetComponentInChildren<Button>();
		buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
	}

	public void SetQuest(string qid, string mission, string heroName, string level, string flr, bool mine)
	{
		field.text = Definitions.HeroColor(heroName) + "\n<size=12>lv. "+level+", flr "+flr+"</size>";
		// int.Parse throws when level or floor text is not a whole number.
		this.level = int.Parse(level);
		this.mission = mission;
		this.qid = qid;
		floor = int.Parse(flr);
		this.mine = mine;
		// A player's own quest only waits for rescue, so its button is inert in AcceptQuest.
		if(mine){
			buttonText.text = "WAITING";
		}
		else{
			buttonText.text = "RESCUE";
		}
	}

	public void AcceptQuest()
	{
		if(mine)
			return;
		GameController.instance.hud.ShowQuest (false);
		GameController.instance.hud.ShowRescuePrompt (true, StartQuest, floor, GetStartLevel());
	}

	void StartQuest()
	{
		GameController.instance.quest.currentMissionId = qid;
		GameController.instance.quest.currentMission = mission;
		GameController.instance.quest.currentMissionFloor = floor;
		GameController.instance.hud.ShowRescuePrompt (false, null, 0, 0);
		GameController.instance.Mission (floor);
	}

	/// <summary>
	/// Maps the floor to a starting level band. Floors up to 5 give 1, floors 6–13 give 6 and
	/// higher floors give 14; floor 9, for example, gives 6.
	/// </summary>
	int GetStartLevel()
	{
		if(floor <= 5)
		{
			return 1;
		}
		else if(floor <=13)
		{
			return 6;
		}
		else
		{
			return 14;
		}
	}
}
