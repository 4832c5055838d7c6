/*
 * Translates a speech language identifier from the SMApi enumeration into the matching SmIa
 * LanguageId value. The class holds no state, so one instance can serve any number of calls in any
 * order. The whole translation is a single switch statement: each listed input returns its paired
 * value directly, and anything not listed falls through to a fixed default.
 */
using System;

namespace Velneto.RISr2.r2SmControl
{
    /// <summary>
    /// Instances carry no fields, so creating one per call or sharing one gives the same results.
    /// </summary>
    public class Converter
    {
        #region Constructor

        /// <summary>
        /// There is nothing to initialise, because the mapping lives entirely in the switch below.
        /// </summary>
        public Converter()
        {
        }

        #endregion

        /// <summary>
        /// Returns the SmIa language for the given SMApi language. The lookup is by exact enum
        /// value, with no partial or culture-based matching. A region variant missing from the
        /// switch therefore does not fall back to another region of the same language; it goes to
        /// the default branch instead.
        /// </summary>
        public global::SpeechMagic.Interop.SmIa.LanguageId SMLANGUAGEIDToLanguageId(SpeechMagic.SMApi.SMLANGUAGEID languageId)
        {
            // Each case returns at once, so the order of the cases has no effect on the result.
            // Adding a new pair needs only one more case line, and the compiler rejects a
            // duplicate case label.
            switch (languageId)
            {
                // The mainland and Taiwan Chinese inputs and the Malaysian traditional variant
                // each map to a separate target, so the script and region in the input are kept.
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Chinese_CN: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_CHD_CHN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Chinese_TW: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_CHT_TWN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_ChineseTraditional_Malaysia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_CHT_MYS;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Danish_Danmark: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_DAN_DNK;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Dutch_Belgium: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_NLB_BEL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Dutch_Netherlands: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_NLD_NLD;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_Australia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENA_AUS;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_Canada: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENC_CAN;
                // India and Indian are distinct inputs and map to distinct targets, with the IND
                // and INA suffixes; merging them would change the output for one of them.
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_India: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENN_IND;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_Indian: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENN_INA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_Singapore: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENG_SGP;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_UnitedKingdom: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENG_GBR;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_English_UnitedStates: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENU_USA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Filipino_Philippines: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FIL_PHL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Finnish_Finland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FIN_FIN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_French_Belgium: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FRB_BEL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_French_Canada: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FRC_CAN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_French_France: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FRA_FRA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_French_Monaco: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FRN_MCO;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_French_Switzerland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_FRS_CHE;
                // The German variants keep their region: Germany, Luxembourg and Switzerland each
                // get their own target value.
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_German_Germany: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_DEU_DEU;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_German_Luxembourg: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_DEN_LUX;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_German_Switzerland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_CHG_CHE;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Indonesian_Bahasa: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_IND_IDN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Irish_Ireland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_GAE_IRL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Italian_Italy: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ITA_ITA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Italian_Switzerland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ITS_CHE;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Japanese_Japan: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_JPN_JPN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Korean_Korea: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_KOR_KOR;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Malay_Brunei: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_MSL_BRN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Malay_Malaysia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_MSL_MYS;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_NorwegianBokmal_Norway: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_NOR_NOR;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_NorwegianNynorsk_Norway: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_NON_NOR;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Polish_Poland: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_PLK_POL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Portuguese_Brazil: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_PTB_BRA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Portuguese_Portugal: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_PTG_PRT;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Russian_Russia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_RUS_RUS;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Somali_Somalia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_SOM_SOM;
                // The Spanish inputs for Argentina, Colombia, Mexico, Spain and the United States
                // each map to a different target, so no Spanish region collapses into another.
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpanishArgentina: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ESS_ARG;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpanishColombia: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ESO_COL;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpanishMexico: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ESM_MEX;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpanishSpain: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ESP_ESP;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpanishUnitedStates: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ESN_USA;
                // Both this invalid marker and SM_Undefined further down map to LANGUAGE_UNKNOWN;
                // they are the only two listed inputs that yield it.
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_SpID_INVALID: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_UNKNOWN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Swahili_Kenya: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_SWA_KEN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Swedish_Sweden: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_SWE_SWE;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Thai_Thailand: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_THA_THA;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Turkish_Turkey: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_TRK_TUR;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Undefined: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_UNKNOWN;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Vietnamese_Vietnam: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_VIS_VNM;
                case SpeechMagic.SMApi.SMLANGUAGEID.SM_Zulu_SouthAfrica: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ZUL_ZAF;
                // Any value not listed, such as an enum member added later or an integer cast to
                // the enum type that matches no case, yields US English rather than
                // LANGUAGE_UNKNOWN. For example, an integer cast that matches no case returns
                // LANGUAGE_ENU_USA, so a caller cannot tell an unmapped language from a real US
                // English request by the result alone.
                default: return global::SpeechMagic.Interop.SmIa.LanguageId.LANGUAGE_ENU_USA;

            }
        }

    }
}
