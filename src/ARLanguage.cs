public class ARLanguage
{
    public static string register1_must_scan { get { return AnimatorConfig.Instance.getLanguageText("register1_must_scan"); } }
    public static string register1_button_text { get { return AnimatorConfig.Instance.getLanguageText("register1_button_text"); } }
    public static string register2_late_scan { get { return AnimatorConfig.Instance.getLanguageText("register2_late_scan"); } }
    public static string register2_button_text { get { return AnimatorConfig.Instance.getLanguageText("register2_button_text"); } }
    public static string register3_button_text { get { return AnimatorConfig.Instance.getLanguageText("register3_button_text"); } }
    public static string scan_title_text { get { return AnimatorConfig.Instance.getLanguageText("scan_title_text"); } }
}
