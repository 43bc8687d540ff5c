/*
 * One translation key, with its text in each of six languages.
 */
using System;

[Serializable]
public class TranslationEntry
{
    public string translateKey;
    public string english;
    public string spanish;
    public string german;
    public string french;
    public string italian;
    public string polish;

    public TranslationEntry() { }

    /// <summary>
    /// The parameters come in a different order from the fields: after english come polish, french,
    /// german, spanish and italian.
    /// </summary>
    public TranslationEntry(string translateKey, string english, string polish, string french, string german, string spanish, string italian)
    {
        this.translateKey = translateKey;
        this.english = english;
        this.polish = polish;
        this.french = french;
        this.german = german;
        this.spanish = spanish;
        this.italian = italian;
    }
}
