// Stand-in for the SpeechMagic SDK: the language identifiers of SpeechMagic.SMApi (see README.md).
namespace SpeechMagic.SMApi
{
    public enum SMLANGUAGEID
    {
        SM_ChineseTraditional_Malaysia, SM_Chinese_CN, SM_Chinese_TW, SM_Danish_Danmark, SM_Dutch_Belgium, SM_Dutch_Netherlands,
        SM_English_Australia, SM_English_Canada, SM_English_India, SM_English_Indian, SM_English_Singapore, SM_English_UnitedKingdom,
        SM_English_UnitedStates, SM_Filipino_Philippines, SM_Finnish_Finland, SM_French_Belgium, SM_French_Canada, SM_French_France,
        SM_French_Monaco, SM_French_Switzerland, SM_German_Germany, SM_German_Luxembourg, SM_German_Switzerland, SM_Indonesian_Bahasa,
        SM_Irish_Ireland, SM_Italian_Italy, SM_Italian_Switzerland, SM_Japanese_Japan, SM_Korean_Korea, SM_Malay_Brunei,
        SM_Malay_Malaysia, SM_NorwegianBokmal_Norway, SM_NorwegianNynorsk_Norway, SM_Polish_Poland, SM_Portuguese_Brazil, SM_Portuguese_Portugal,
        SM_Russian_Russia, SM_Somali_Somalia, SM_SpID_INVALID, SM_SpanishArgentina, SM_SpanishColombia, SM_SpanishMexico,
        SM_SpanishSpain, SM_SpanishUnitedStates, SM_Swahili_Kenya, SM_Swedish_Sweden, SM_Thai_Thailand, SM_Turkish_Turkey,
        SM_Undefined, SM_Vietnamese_Vietnam, SM_Zulu_SouthAfrica, SM_Greek_Greece,
    }
}
