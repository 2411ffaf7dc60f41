namespace EmergencyAlert
{
    /// <summary>
    /// Platform progress overlay; each Show should be paired with a Dismiss or the overlay stays
    /// up.
    /// </summary>
    public interface ICrossHud
    {
        /// <summary>
        /// Shows HUD
        /// </summary>
        void Show();

        /// <summary>
        /// Shows the HUD with a specific message.
        /// </summary>
        /// <param name="message">Message.</param>
        void Show(string message);

        /// <summary>
        /// Dismiss HUD.
        /// </summary>
        void Dismiss();
    }
}
