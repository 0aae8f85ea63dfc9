/*
 * A value pair of a chat sender's name and message text.
 */
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;

public struct ChatData
{
    public string name;
    public string msg;
    public ChatData(string n, string m)
    {
        name = n;
        msg = m;
    }
}
