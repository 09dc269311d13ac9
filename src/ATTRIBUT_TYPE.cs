/// <summary>
/// Boss attribute, as CSDEF ATTRIBUTE_*.
/// </summary>
public enum ATTRIBUT_TYPE
{
	ATTRIBUT_TYPE_UNKNOWN = 0,
	ATTRIBUT_TYPE_FIRE = 1,		// 炎
	ATTRIBUT_TYPE_COLD = 2,		// 氷
	ATTRIBUT_TYPE_THUNDER = 3,	// 雷
}
