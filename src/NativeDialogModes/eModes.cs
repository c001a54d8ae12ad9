/*
 * Declares two dialog modes; WEBVIEW_DIALOG_MODE is 0, so it is the default value.
 */
namespace NativeDialogModes
{
    public enum eModes{WEBVIEW_DIALOG_MODE,FAST_APP_SWITCH_SHARE_DIALOG};
}
