/// <summary>
/// Stored as an int in CUser.language; the order of the language list in CUILanguage.cs.
/// </summary>
public enum GAME_LANGUAGE
{
	EN,
	KR,
	FR,
	DE,
	IT,
	ES,
	PT,
	JA,
	ZH_CN,
	ZH_TW,
	RU,
	IN,
	AR,
}
