/*
 * Declares the report editor contract that the dictation writes into. It covers saving, field
 * navigation, editing commands and the menu events for the right-click and the accuracy trainer.
 * DocumentMap lists the report's jump-point fields.
 */
using System;
using System.Collections.Generic;
using r2Common.Fields;

namespace WordProxyInf
{
    /// <summary>The report editor that the dictation writes into.</summary>
    public interface IReportingSystem
    {
        event EventHandler OnWordRightClick;
        event EventHandler OnSpeechAccuracyTrainerClick;

        /// <summary>The editor's document object, handed to the SpeechMagic text editor.</summary>
        object Document { get; }
        /// <summary>
        /// Main does not set this itself; it calls save on the speech interface and then reads the
        /// file back.
        /// </summary>
        bool Saved { get; set; }
        DocumentMap DocumentMap { get; }

        void Save();
        void ReOpen();
        bool IsEditableRegion();
        void InsertSpace();
        void RemoveSpace();
        void MoveToJumpField(bool forward);
        void MoveToStartOfField();
        void MoveToEndOfField();
        void DeleteSelection();
        void Undo();
        void Redo();
        void DocumentRunCmd(string cmd);
        void AuditDocumentMap();
        void ClearAllHiddenText();
        string GetAllUserInputText();
        void AddSpeechAccuracyTrainerMenuItem();
        void IsSpeechAccuracyTrainerPossible(bool possible);
    }

    /// <summary>The fields of a report.</summary>
    public class DocumentMap
    {
        /// <summary>
        /// Starts empty, so a report without fields has an empty list rather than null.
        /// </summary>
        public List<JumpPointField> JumpPoints = new List<JumpPointField>();
    }
}
