namespace ULConjugationTool
{
    /// <summary>
    /// What a conjugation search found.
    /// </summary>
    public enum ULConjugationResultType
    {
        Unknown,
        Miss,
        ExactMatch,
        MultipleMatch
    }
}
