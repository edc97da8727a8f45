/*
 * Holds a fixed catalogue of ready-made prompt texts, grouped into eight themed categories for
 * analysis, writing, mailbox tasks, code, monitoring, images, audio and Office files. Each
 * category and each template carries an emoji and a German label, and every template carries a
 * German prompt body. Square-bracket placeholders such as [URL] or [Thema] in each body mark the
 * parts a user is expected to replace before submitting. Some bodies end with a bracketed hint
 * telling the user how to run it, for example as a monitor with a daily or weekly interval, or
 * that it reads the inbox without sending.
 */
namespace NorneVia.Domain;

/// <summary>
/// Static holder with no state besides the catalogue, so every caller reads the same list and
/// nothing needs initialising first.
/// </summary>
public static class PromptTemplates
{
    public static IReadOnlyList<TemplateCategory> Categories { get; } = new[]
    {
        new TemplateCategory("🔍", "Analyse & Recherche", new[]
        {
            new PromptTemplate("🌐", "Website analysieren",
                "Analysiere die Website [URL]. Gliedere das Ergebnis nach Zielgruppe, Angebot/USP, Inhalten und technischer Umsetzung. Erstelle daraus einen strukturierten Bericht mit den wichtigsten Aussagen — ohne die Formulierung „per E-Mail senden“, sonst wird zusätzlich ein Versand-Schritt eingeplant; einen teilbaren Link kannst du nach Abschluss über den Button „Öffentlichen Link erstellen“ auf der Ergebnisseite erzeugen."),
            new PromptTemplate("🔍", "Recherche-Bericht",
                "Recherchiere das Thema [Thema] umfassend aus mehreren Quellen. Gliedere den Bericht in: Kurzfassung, Kernaussagen mit Quellenangabe, aktuelle Entwicklungen und Fazit/Einschätzung."),
            new PromptTemplate("📊", "Wettbewerbsanalyse",
                "Analysiere die Wettbewerber [Unternehmen/Produkte, z.B. A, B, C] im Bereich [Branche]. Vergleiche Stärken, Schwächen, Preismodelle und Positionierung in einer Tabelle und leite am Ende eine konkrete Handlungsempfehlung ab."),
            new PromptTemplate("📰", "Nachrichten-Überblick",
                "Fasse die wichtigsten Nachrichten der letzten [Zeitraum, z.B. 7 Tage] zum Thema [Thema] zusammen. Liste die Top 5 Meldungen mit je 2-3 Sätzen Einordnung und Quellenangabe."),
        }),
        new TemplateCategory("✍\uFE0F", "Texte & Kommunikation", new[]
        {
            new PromptTemplate("📄", "Dokument zusammenfassen",
                "Fasse das hochgeladene Dokument zusammen: TL;DR in 2-3 Sätzen, danach die wichtigsten Kernaussagen als Aufzählung und konkrete Handlungsempfehlungen."),
            new PromptTemplate("✉\uFE0F", "E-Mail verfassen",
                "Verfasse einen E-Mail-Textvorschlag an [Empfänger] zum Thema [Thema]. Ton: [freundlich/formal]. Länge: [kurz/ausführlich]. (Erstellt nur den Text zum Kopieren — kein automatischer Versand; dafür im nächsten Schritt der Plan-Bestätigung einen SendEmail-Schritt hinzufügen oder direkt „...und sende die E-Mail an [Adresse]“ formulieren.)"),
            new PromptTemplate("📝", "Blog-Artikel",
                "Verfasse einen Blog-Artikel zum Thema [Thema] mit Einleitung, 2-4 Unterüberschriften im Hauptteil und Fazit. Zielgruppe: [Zielgruppe]. Ton: [z.B. sachlich, locker]. Ca. [Länge] Wörter."),
            new PromptTemplate("🗒\uFE0F", "Meeting-Protokoll",
                "Erstelle ein strukturiertes Meeting-Protokoll aus folgenden Notizen/Stichpunkten: [Notizen]. Gliedere nach Teilnehmer, besprochene Punkte, gefasste Beschlüsse sowie offene Aufgaben (jeweils mit Verantwortlicher Person und Frist)."),
        }),
        new TemplateCategory("📧", "E-Mail-Postfach", new[]
        {
            new PromptTemplate("📥", "Posteingang zusammenfassen",
                "Fasse die ungelesenen E-Mails in meinem Posteingang zusammen. Priorisiere nach Wichtigkeit (hoch/mittel/niedrig) und hebe kritische Punkte separat hervor. (Liest den Posteingang, versendet nichts.)"),
            new PromptTemplate("☀\uFE0F", "Tägliche Postfach-Übersicht",
                "Fasse jeden Morgen die neuen E-Mails in meinem Posteingang zusammen, mit Priorität und wichtigen Hervorhebungen. (Als Monitor mit täglichem Intervall und festem Startzeitpunkt einrichten.)"),
            new PromptTemplate("🤖", "Anfragen automatisch beantworten",
                "Prüfe eingehende E-Mails im Ordner [z.B. INBOX/Support] auf Anfragen zu [Thema/Kriterium] und beantworte NUR diese automatisch mit [gewünschte Antwort/Ton]. (Versendet echte Antwort-E-Mails über dieses Postfach — kein Entwurf.)"),
            new PromptTemplate("🚩", "Wichtige Mails herausfiltern",
                "Filtere meinen Posteingang nach E-Mails von [Absender/Domain/Thema] und fasse nur diese in einem kurzen Bericht mit Absender, Betreff und Kernaussage zusammen."),
        }),
        new TemplateCategory("💻", "Code & Technik", new[]
        {
            new PromptTemplate("💻", "Code Review",
                "Überprüfe den hochgeladenen Code auf Fehler, Sicherheitslücken (z.B. OWASP-Top-10-relevante Muster), Codequalität und Verbesserungspotenzial. Erstelle einen Review-Bericht, der jeden Befund mit Fundstelle, Schweregrad und konkretem Verbesserungsvorschlag auflistet."),
            new PromptTemplate("📖", "Dokumentation erstellen",
                "Erstelle eine verständliche technische Dokumentation für [System/Modul/API] auf Basis des hochgeladenen Codes oder der Beschreibung. Zielgruppe: [Entwickler/Endnutzer]. Mit Überblick, Funktionsbeschreibung und mindestens einem konkreten Anwendungsbeispiel."),
            new PromptTemplate("🐛", "Fehler analysieren",
                "Analysiere folgenden Fehler/Stacktrace: [Fehlermeldung/Stacktrace]. Nenne die wahrscheinlichste Ursache, alternative Ursachen und einen konkreten Schritt-für-Schritt-Lösungsvorschlag."),
            new PromptTemplate("📋", "Projektplan",
                "Erstelle einen detaillierten Projektplan für [Projektname] als Tabelle mit Aufgabe, Abhängigkeit, Verantwortliche Person, Start-/Enddatum und Status. Ergänze die wichtigsten Meilensteine."),
        }),
        new TemplateCategory("⏱", "Monitoring & Feeds", new[]
        {
            new PromptTemplate("👁\uFE0F", "Website täglich überwachen",
                "Überwache die Website [URL] täglich und erstelle einen kompakten Bericht über neue Inhalte, Änderungen oder relevante Entwicklungen — nur wenn es etwas Neues gibt. (Als Monitor mit täglichem Intervall einrichten.)"),
            new PromptTemplate("📡", "Nachrichten-Feed",
                "Sammle täglich aktuelle Nachrichten und Entwicklungen zum Thema [Thema] aus verschiedenen Quellen und erstelle einen übersichtlichen Feed mit den Top-Meldungen des Tages. (Als Monitor mit täglichem Intervall einrichten.)"),
            new PromptTemplate("💹", "Markt-Monitor",
                "Beobachte regelmäßig die Entwicklungen im Bereich [Markt/Branche/Technologie] und erstelle einen wöchentlichen Überblick über Trends, Neuigkeiten und wichtige Ereignisse, mit kurzer Einschätzung der Relevanz. (Als Monitor mit wöchentlichem Intervall einrichten.)"),
            new PromptTemplate("🔔", "Wettbewerber beobachten",
                "Überwache täglich die Aktivitäten von [Wettbewerber/Unternehmen] — neue Inhalte, Ankündigungen, Produktänderungen — und fasse die wichtigsten Entwicklungen zusammen. (Als Monitor mit täglichem Intervall einrichten.)"),
        }),
        new TemplateCategory("🎨", "Bilder", new[]
        {
            new PromptTemplate("🖼\uFE0F", "Bild generieren",
                "Erstelle ein Bild von [detaillierte Beschreibung: Motiv, Umgebung, Stimmung] im Stil [z.B. fotorealistisch, Illustration, 3D-Render]. Format: [Querformat/Hochformat/Quadratisch]."),
            new PromptTemplate("📐", "Logo-Entwurf",
                "Entwerfe ein einfaches Logo für [Unternehmen/Produkt] im Stil [modern/minimalistisch/verspielt]. Farben: [Farben]. Ohne eingebetteten Text/Schriftzug, nur das Bildsymbol."),
            new PromptTemplate("🏞\uFE0F", "Illustration",
                "Erstelle eine Illustration zum Thema [Thema] im Stil [Stil, z.B. flat design, Aquarell, Comic]. Format: [Querformat/Hochformat/Quadratisch]."),
            new PromptTemplate("📱", "Social-Media-Grafik",
                "Erstelle eine Social-Media-Grafik zum Thema [Thema] für [Plattform, z.B. Instagram/LinkedIn]. Stil: [Stil]. Format passend zur Plattform (z.B. quadratisch für Instagram-Feed)."),
        }),
        new TemplateCategory("🔊", "Sprache & Audio", new[]
        {
            new PromptTemplate("🔊", "Text vorlesen lassen",
                "Erstelle eine Sprachdatei aus folgendem Text: [Text einfügen]. Sprache: [Deutsch/Englisch]."),
            new PromptTemplate("🎙\uFE0F", "Podcast-Intro",
                "Verfasse eine kurze, einladende Podcast-Anmoderation (ca. [Länge, z.B. 30 Sekunden]) zum Thema [Thema] und wandle sie in eine Sprachdatei um."),
            new PromptTemplate("📢", "Ansage/Voiceover",
                "Erstelle eine professionelle Ansage zum Thema [Thema] für [Anlass, z.B. Telefonwarteschleife, Erklärvideo] und wandle sie in eine Sprachdatei um. Länge: ca. [Sekunden/Wörter]."),
            new PromptTemplate("🎧", "Zusammenfassung zum Anhören",
                "Fasse [Dokument/Thema] in wenigen Sätzen zusammen (max. [Länge, z.B. 2 Minuten Sprechzeit]) und wandle die Zusammenfassung in eine Sprachdatei um, damit ich sie unterwegs anhören kann."),
        }),
        new TemplateCategory("📊", "Office-Dokumente", new[]
        {
            new PromptTemplate("📊", "Excel-Tabelle",
                "Erstelle eine Excel-Tabelle zu [Thema, z.B. Budgetplanung, Projektliste] mit den Spalten [Spaltennamen] und ca. [Anzahl] Beispielzeilen zum Ausfüllen."),
            new PromptTemplate("📄", "Word-Dokument",
                "Erstelle ein Word-Dokument zum Thema [Thema] mit den Abschnitten [Abschnitte, z.B. Einleitung, Hauptteil, Fazit]. Zielgruppe: [Zielgruppe]. Umfang: ca. [Seiten/Wörter]."),
            new PromptTemplate("📽\uFE0F", "PowerPoint-Präsentation",
                "Erstelle eine PowerPoint-Präsentation zum Thema [Thema] mit [Anzahl] Inhaltsfolien (zzgl. Titelfolie). Zielgruppe: [Zielgruppe]. Je Folie max. 4-6 kurze Bulletpoints."),
            new PromptTemplate("📈", "Report als Excel",
                "Erstelle einen wiederkehrenden Datenreport zu [Thema/Kennzahlen] als Excel-Tabelle: eine Zeile pro [Kategorie/Zeitraum] plus eine Zusammenfassungszeile mit den wichtigsten Kennzahlen."),
            new PromptTemplate("🖼\uFE0F", "Bericht mit Bildern",
                "Recherchiere das Thema [Thema] und erstelle einen Bericht als Word-Dokument mit 2-3 passenden, lizenzfreien Bildern aus dem Web (mit Quellenangabe unter jedem Bild)."),
        }),
    };
}
