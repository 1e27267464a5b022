using UnityEngine;
using UnityEngine.UI;

public partial class AuthenticationControl : MonoBehaviour
{
    public InputField email;
    public InputField password;
    public InputField confirmPassword;

    public Button logInButton;
    public Button forgotPasswordButton;
    public Button registerButton;
    public Button quitRegisterButton;
    public Button quitGameButton;

    public GameObject LogInPanel;
    public GameObject RegisterPanel;

    void Start()
    {
        // Both panels start hidden until a button opens one.
        LogInPanel.SetActive(false);
        RegisterPanel.SetActive(false);

        logInButton.onClick.AddListener(onLogInButtonClicked);
        // Listeners are added in Start, so disabling and re-enabling the object does not add
        // duplicates.
        forgotPasswordButton.onClick.AddListener(onForgetPasswordButtonClicked);
        registerButton.onClick.AddListener(onRegisterButtonClicked);
        quitRegisterButton.onClick.AddListener(onQuitRegisterButtonClicked);
        quitGameButton.onClick.AddListener(onQuitGameButtonClicked);
    }

    private void onQuitGameButtonClicked()
    {
        // Has no effect in the editor.
        Application.Quit();
    }

    void Update()
    {
        
    }
}
