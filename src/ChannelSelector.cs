/*
 * Holds a channel name, shows it in its child Text, and on click asks the first ChatGui found in
 * the scene to show that channel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Photon.Chat;

#pragma warning disable 1591

public class ChannelSelector : MonoBehaviour, IPointerClickHandler
{
    public string Channel;

    public void SetChannel(string channel)
    {
        this.Channel = channel;
        this.GetComponentInChildren<Text>().text = this.Channel;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        FindObjectOfType<ChatGui>().ShowChannel(this.Channel);
    }
}
