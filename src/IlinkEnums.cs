namespace Importer.Localized
{
    /// <summary>
    /// How the i.LINK window captures. The values are the HowToCapture setting and the codes the
    /// startup XML's ImportType maps to: "auto" is 0, "assignmentTime" is 2, anything else is 1.
    /// </summary>
    public enum HOWTO_CAPTURE
    {
        AUTO_CAPTURE = 0,                 ///<from the tape position (or its head) to the tape's end
        HAND_CAPTURE = 1,                 ///<until the user stops it
        SET_CAPTURING_TIME = 2,           ///<for the set number of minutes
    }

    /// <summary>
    /// Yes/no values of the i.LINK and common settings, stored as 1 and 0.
    /// </summary>
    public enum WHETHER
    {
        NOTMUTING = 0,
        MUTING = 1,
        CAPTUREFROMHEAD = 1,
        CREATEFOLDER = 1,
    }
}
