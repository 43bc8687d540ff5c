/*
 * Named group of translation entries, kept inside a TranslationsDictionary.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TranslationCategory
{
    public string categoryName;
    public List<TranslationEntry> translations;
}
