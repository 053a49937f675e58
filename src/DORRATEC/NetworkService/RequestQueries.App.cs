namespace DORRATEC.NetworkService
{
    /// <summary>
    /// The members that read the application's own classes (its debug options and the print
    /// contact); kept apart from the rest, which the asset pipeline's library uses without them.
    /// </summary>
    public static partial class RequestQueries
    {
        /// <summary>
        /// The draft setting of the debug options: only drafts, drafts too, or none.
        /// </summary>
        public static ShowDraftOptions GetDraftOption()
        {
            SROptions options = SROptions.Current;
            if (options == null)
            {
                return ShowDraftOptions.hide;
            }
            if (options.ShowOnlyDrafts)
            {
                return ShowDraftOptions.showOnly;
            }
            return options.ShowDrafts ? ShowDraftOptions.show : ShowDraftOptions.hide;
        }

        public static string SpecBookletInfo(string coverImageId, ContactInfo contactInfo)
        {
            return Serialize(new { coverImageId = coverImageId, contactInfo = contactInfo });
        }
    }
}
