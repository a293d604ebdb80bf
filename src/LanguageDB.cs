/*
 * Holds one language's text tables as lists, filled in the Inspector. Each nested class pairs an
 * enum key with its text, alongside share text, server error entries and an array of element
 * names.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageDB : ParentMono
{


    public EnumCollection.Languages language;
    public List<ServerError> AllServerErrors = new List<ServerError>();
    public List<InAppDescriptions> inAppDescriptionList = new List<InAppDescriptions>();
    public List<MessagesClass> messageList = new List<MessagesClass>();
    public List<AchivmentDescription> achivmentList = new List<AchivmentDescription>();
    public List<Messages3DClass> message3DList = new List<Messages3DClass>();
    public string shareDescription;
    public string shareUrl;

    public string[] AllElemansNames;

   /// <summary>
   /// Each nested class is marked Serializable so that its lists appear and can be edited in the
   /// Inspector.
   /// </summary>
   [System.Serializable] public class MessagesClass
    {
        public EnumCollection.GameText enumName;
        public string text;
    }

    [System.Serializable] public class AchivmentDescription
    {
        public EnumCollection.achiments achivment;
        public string text;
    }
   

   [System.Serializable] public class Messages3DClass
    {
        public EnumCollection.Game3dText enumName;
        public string text;
    }

   [System.Serializable] public class InAppDescriptions
    {
        public EnumCollection.inAppType inAddType;
        public string description;
        public string valueExtentionText;
    }

   [System.Serializable] public class ServerError
    {
        /// <summary>
        /// Flag stored next to the error text, marking whether that error should be shown to the
        /// player.
        /// </summary>
        public bool shouldShowError;
        public string errorBody;
    }

}
