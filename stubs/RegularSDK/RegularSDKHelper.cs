/*
 * Stand-in for RegularSDK's native dialogs. Nothing is drawn: each dialog is written to the log
 * and kept in Shown, and a dialog that asks answers as a user who confirms (the purchase dialog
 * calls back with "confirm", a modal runs its positive button's action).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RegularSDK
{
    public class GenericModalButtonContent
    {
        public string label;
        public Action action;
    }

    public class GenericModalContent
    {
        public string title;
        public string message;
        public GenericModalButtonContent positiveButton;
        public GenericModalButtonContent negativeButton;
    }

    public static class RegularSDKHelper
    {
        /// <summary>Each dialog shown, as "Kind: text", in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static bool LoadingDialogOpen { get; private set; }

        static void Record(string entry)
        {
            Shown.Add(entry);
            Debug.Log("[RegularSDK] " + entry);
        }

        public static void ShowCredentialDialog() { Record("Credential: sign in"); }

        public static void ShowPurchaseDialog(string productJson, Action<string> callback)
        {
            Record("Purchase: " + productJson);
            callback("confirm");
        }

        public static void ShowLoadingDialog(string title, string message)
        {
            LoadingDialogOpen = true;
            Record("Loading: " + title + " - " + message);
        }

        public static void DismissLoadingDialog() { LoadingDialogOpen = false; }

        public static void ShowInfoDialog(string message) { Record("Info: " + message); }

        public static void ShowModalDialog(GenericModalContent content)
        {
            Record("Modal: " + content.title + " - " + content.message);
            if (content.positiveButton != null && content.positiveButton.action != null) content.positiveButton.action();
        }
    }
}
