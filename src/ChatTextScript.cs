using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatTextScript : MonoBehaviour
{
    public Text chatText;
    public InputField input;
    public ChatControllerScript chatControllerScript;
    GameControl gameControl;

    private int numMessages;

    // Start is called before the first frame update
    void Start()
    {
        gameControl = FindObjectOfType<GameControl>();
        numMessages = 0;

        // The chat controller that survives scene loads sends for this view and shows what it gets.
        chatControllerScript = ChatControllerScript.chatControllerScript;
        chatControllerScript.chatTextScript = this;

        chatText.text = "";

        // Sends on any end of editing, including focus loss; empty or blank text is ignored.
        input.onEndEdit.AddListener(a => { sendMessageToServer(); });
    }

    // Update is called once per frame
    void Update()
    {
        if (input.isFocused)
        {
            // Lets other scripts ignore game keys while the player types.
            gameControl.isTyping = true;
        } else
        {
            gameControl.isTyping = false;
        }
    }

    public void sendMessageToServer()
    {
        fixEventSystem();

        //If the chat box is not empty
        if (input.text.Trim().CompareTo("") != 0)
        {
            chatControllerScript.chatMessage(input.text.Trim());

            input.text = "";
        }
    }

    public void fixEventSystem()
    {
        // Deselecting the field lets game keys reach the player again.
        FindObjectOfType<EventSystem>().SetSelectedGameObject(null);
    }

    public void addMessageToChat(string message)
    {
        chatText.text = chatText.text + "\n" + message;
        numMessages++;
        manageTextLength();
    }

    private void manageTextLength()
    {
        // Past six messages, each addition removes two lines. Index 0 is the empty text before the
        // first newline, so only index 1, the oldest message, is dropped. The count is never
        // reduced.
        if (numMessages > 6)
        {
            string[] oldText = chatText.text.Split('\n');
            string newText = "";
            for (int x = 2; x < oldText.Length; x++)
            {
                newText = newText + "\n" + oldText[x];
            }
            chatText.text = newText;
        }
    }
}
