namespace VisioForge.Types
{
    /// <summary>Why a file can or cannot be played, from the result of rendering it.</summary>
    public enum VFFilePlaybackError
    {
        Success,
        Failure,
        NoCombinationOfIntermediateDSFIltersCouldBeFoundToMakeTheConnection,
        TheSourceFilterForThisFileCouldNotBeLoaded,
        NoCombinationOfDSFiltersCouldBeFoundToRenderTheStream,
        TheFileFormatIsInvalid,
        TheMediaTypeOfThisFileIsNotRecognized,
        CannotPlayBackTheFileTheFormatIsNotSupported,
        PartialSuccessTheAudioWasNotRendered,
        SomeOfTheStreamsInThisMovieAreInAnUnsupportedFormat,
        PartialSuccessSomeOfTheStreamsInThisMovieAreInAnUnsupportedFormat,
        UnknownError
    }
}
