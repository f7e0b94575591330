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
        string name = input.text == string.Empty ? placeholdertext.text : input.text;
        ES2.Save(name, "heroname");
        placeholdertext.text = name;
        GameController.instance.player.name = name;
        GameController.instance.hud.ShowNameChange(false);
        input.text = string.Empty;
    }
}
