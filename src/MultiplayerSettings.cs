/*
 * Provides a singleton that persists across scene loads and carries maxPlayers, default 2,
 * reachable through the static multiplayerSettings field.
 */
using UnityEngine;

public class MultiplayerSettings : MonoBehaviour
{
    public static MultiplayerSettings multiplayerSettings;

    public int maxPlayers = 2;

    void Awake()
    {
        //Singleton for this script
        if (multiplayerSettings == null)
        {
            multiplayerSettings = this;
        }
        else
        {
            if (multiplayerSettings != this)
            {
                Destroy(this.gameObject);
            }
        }

        DontDestroyOnLoad(this.gameObject);
    }
}
