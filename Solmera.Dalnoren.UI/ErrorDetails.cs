using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI
{
    /// <summary>
    /// The error information a parameter view model shows beside its value: the quality of the value
    /// (what the device or the page reports about it) and the validation of what the user entered.
    /// </summary>
    public class ErrorDetails : ObservableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDetails"/> class without information.
        /// </summary>
        public ErrorDetails()
        {
            // Both are created once and the properties are get-only, so bindings to Quality and
            // Validation never need rebinding.
            this.Quality = new ErrorDetailsQuality();
            this.Validation = new ErrorDetailsValidation();
        }

        /// <summary>
        /// Gets the quality information of the value.
        /// </summary>
        public ErrorDetailsQuality Quality { get; }

        /// <summary>
        /// Gets the validation information of the entered value.
        /// </summary>
        public ErrorDetailsValidation Validation { get; }
    }

    /// <summary>
    /// The quality information of a parameter value: a primary entry (the main fault) and a secondary
    /// entry (a further hint), each with a title, a description and a state.
    /// </summary>
    public class ErrorDetailsQuality : ObservableObject
    {
        private string primaryTitle = string.Empty;
        private string primaryDescription = string.Empty;
        private ErrorDetailsQualityState primaryState = ErrorDetailsQualityState.None;
        private string secondaryTitle = string.Empty;
        private string secondaryDescription = string.Empty;
        private ErrorDetailsQualityState secondaryState = ErrorDetailsQualityState.None;

        /// <summary>
        /// Gets the state: the primary entry's state if set, otherwise the secondary entry's.
        /// </summary>
        public ErrorDetailsQualityState State
        {
            // A primary state other than None hides the secondary entry without clearing it, so
            // clearing the primary shows the secondary again.
            get { return this.primaryState != ErrorDetailsQualityState.None ? this.primaryState : this.secondaryState; }
        }

        /// <summary>
        /// Gets the title of the entry that gives the <see cref="State"/>.
        /// </summary>
        public string Text
        {
            // This makes the same choice as State, so title, description and state always come
            // from one entry.
            get { return this.primaryState != ErrorDetailsQualityState.None ? this.primaryTitle : this.secondaryTitle; }
        }

        /// <summary>
        /// Gets the description of the entry that gives the <see cref="State"/>.
        /// </summary>
        public string Description
        {
            get { return this.primaryState != ErrorDetailsQualityState.None ? this.primaryDescription : this.secondaryDescription; }
        }

        /// <summary>
        /// Sets the primary entry.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="state">The state.</param>
        public void SetPrimaryInfo(string title, string description, ErrorDetailsQualityState state)
        {
            // Nulls become empty strings, so bindings never see null.
            this.primaryTitle = title ?? string.Empty;
            this.primaryDescription = description ?? string.Empty;
            this.primaryState = state;
            // All three are raised, because a change of either state can switch which entry they
            // come from.
            this.RaiseAll();
        }

        /// <summary>
        /// Sets the secondary entry.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="state">The state; a warning if not given.</param>
        public void SetSecondaryInfo(string title, string description, ErrorDetailsQualityState state = ErrorDetailsQualityState.Warning)
        {
            this.secondaryTitle = title ?? string.Empty;
            this.secondaryDescription = description ?? string.Empty;
            // SetSecondaryInfo(title, description) without a state marks the entry as a warning.
            this.secondaryState = state;
            this.RaiseAll();
        }

        /// <summary>
        /// Clears the primary entry.
        /// </summary>
        public void ClearPrimaryInfo()
        {
            this.SetPrimaryInfo(string.Empty, string.Empty, ErrorDetailsQualityState.None);
        }

        /// <summary>
        /// Clears the secondary entry.
        /// </summary>
        public void ClearSecondaryInfo()
        {
            // None is passed explicitly, since the default would leave the cleared entry as a
            // warning.
            this.SetSecondaryInfo(string.Empty, string.Empty, ErrorDetailsQualityState.None);
        }

        private void RaiseAll()
        {
            this.RaisePropertyChanged(nameof(this.State));
            this.RaisePropertyChanged(nameof(this.Text));
            this.RaisePropertyChanged(nameof(this.Description));
        }
    }

    /// <summary>
    /// The validation information of a value the user entered: a message and the action recommended.
    /// </summary>
    public class ErrorDetailsValidation : ObservableObject
    {
        /// <summary>
        /// The fields start empty and not set, the same as after ClearInfo.
        /// </summary>
        private string text = string.Empty;
        private string details = string.Empty;
        private bool isSet;

        /// <summary>
        /// Gets the validation message.
        /// </summary>
        public string Text
        {
            get { return this.text; }
        }

        /// <summary>
        /// Gets the recommended action.
        /// </summary>
        public string Details
        {
            get { return this.details; }
        }

        /// <summary>
        /// Gets a value indicating whether the entered value failed its validation.
        /// </summary>
        public bool IsSet
        {
            get { return this.isSet; }
        }

        /// <summary>
        /// Marks the entered value as invalid.
        /// </summary>
        /// <param name="text">The validation message.</param>
        /// <param name="details">The recommended action.</param>
        public void SetInfo(string text, string details)
        {
            // SetInfo with empty texts still marks the value invalid: IsSet, not the text, says
            // whether validation failed.
            this.Update(text ?? string.Empty, details ?? string.Empty, true);
        }

        /// <summary>
        /// Marks the entered value as valid.
        /// </summary>
        public void ClearInfo()
        {
            this.Update(string.Empty, string.Empty, false);
        }

        private void Update(string newText, string newDetails, bool newIsSet)
        {
            // IsSet is updated last, so when its change is raised the new message and details are
            // already in place.
            this.Set(nameof(this.Text), ref this.text, newText);
            this.Set(nameof(this.Details), ref this.details, newDetails);
            this.Set(nameof(this.IsSet), ref this.isSet, newIsSet);
        }
    }
}
