/*
 * Lets the player set the hero name. The name is saved with ES2 under the key heroname and shown
 * back as the input's placeholder on the next start.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameController : MonoBehaviour {
    [SerializeField]
    InputField input;

    Text placeholdertext;

    void Start() {
        placeholdertext = input.placeholder.GetComponent<Text>();
        if (ES2.Exists("heroname")) {
            placeholdertext.text = ES2.Load<string>("heroname");
        }
    }

    public void Done() {
        // An empty field keeps the last saved or displayed name.
        string heroName = input.text == string.Empty ? placeholdertext.text : input.text;
        ES2.Save(heroName, "heroname");
        placeholdertext.text = heroName;
        GameController.instance.player.name = heroName;
        GameController.instance.hud.ShowNameChange(false);
        input.text = string.Empty;
    }
}
