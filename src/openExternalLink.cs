/*
 * Opens web pages with Application.OpenURL: one fixed address serves both the policy and
 * parent-guide methods, and openDefinedLink opens whatever address it is given.
 */
using UnityEngine;

public class openExternalLink : MonoBehaviour
{
    public void openPolicyLink()
    {
        Application.OpenURL("https://studio.example/privacy-policy");
    }

    public void openParentGuideLink()
    {
        Application.OpenURL("https://studio.example/privacy-policy");
    }

    public void openDefinedLink(string externalLink)
    {
        Application.OpenURL(externalLink);
    }
}
