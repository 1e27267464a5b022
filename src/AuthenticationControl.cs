/*
 * Drives a login screen against PlayFab. Buttons wired in Start send the email and password fields
 * to the login, recovery-email and registration calls, and each call answers through a success or
 * an error callback. A successful login hands the returned PlayFab ID to the scene's GameControl,
 * asks it for login data and shows LogInPanel. Registration takes two clicks: the first only
 * reveals RegisterPanel with its confirm field, and a later click checks the passwords, registers,
 * and on success logs in with the same fields.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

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
        // Both panels start hidden, because onRegisterButtonClicked uses RegisterPanel's active
        // state to tell a first click from a confirm click.
        LogInPanel.SetActive(false);
        RegisterPanel.SetActive(false);

        logInButton.onClick.AddListener(onLogInButtonClicked);
        forgotPasswordButton.onClick.AddListener(onForgetPasswordButtonClicked);
        registerButton.onClick.AddListener(onRegisterButtonClicked);
        quitRegisterButton.onClick.AddListener(onQuitRegisterButtonClicked);
        quitGameButton.onClick.AddListener(onQuitGameButtonClicked);
    }

    private void onLogInButtonClicked()
    {
        // The result arrives later through one of the callbacks. A failure is only logged, so
        // LogInPanel stays hidden and nothing is retried.
        PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest() { Email = email.text, Password = password.text }, result =>
        {
            Debug.Log("Successfully logged in");
            GameControl gameControl = FindObjectOfType<GameControl>();
            gameControl.playFabID = result.PlayFabId;
            gameControl.getLoginData();
            LogInPanel.SetActive(true);
        },
        error =>
        {
            Debug.Log("Got error logging in:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    private void onForgetPasswordButtonClicked()
    {
        PlayFabClientAPI.SendAccountRecoveryEmail(new SendAccountRecoveryEmailRequest() { Email = email.text }, result =>
        {
            Debug.Log("Successfully sent the account recovery email");
        },
        error =>
        {
            Debug.Log("Got error sending the account recovery email:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    private void onRegisterButtonClicked()
    {
        // The first click only opens the register panel, so the password can be confirmed.
        if (!RegisterPanel.activeSelf)
        {
            RegisterPanel.SetActive(true);
            return;
        }
        // string.Compare is case-sensitive here, so any difference stops the request, including an
        // empty confirm field against a non-empty password.
        if (string.Compare(confirmPassword.text, password.text) != 0)
        {
            print("Passwords do not match!");
            return;
        }

        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest() { Email = email.text, Password = password.text }, result =>
        {
            Debug.Log("Successfully registered");
            // The panel closes and login runs with the same email and password fields, so a new
            // player ends up logged in without another click.
            RegisterPanel.SetActive(false);
            onLogInButtonClicked();
        },
        error =>
        {
            Debug.Log("Got error registering:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    private void onQuitRegisterButtonClicked()
    {
        RegisterPanel.SetActive(false);
    }

    private void onQuitGameButtonClicked()
    {
        Application.Quit();
    }

    void Update()
    {
        
    }
}
