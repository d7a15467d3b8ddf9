using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Threading.Tasks;
using System.IO;


/// <summary>
/// Classe que busca todos os assets no jogo.
/// </summary>
public class TAssets : TSingleton<TAssets>
{
    //Todos os valores carregados do BalancingValues
    Dictionary<string, float[]> metaValues;

    //Todos os valores carregados do BalancingValues
    Dictionary<string, float> values;

    //Todos os parâmetros de sparks conhecidos
    Dictionary<string, TSparkParameters> sparkParameters;

    //Os parâmetros de som
    Dictionary<string, TSoundParameters> soundParameters;

    //Os parâmetros dos efeitos de paleta conhecidos
    Dictionary<string, TEffectParameters> effectParameters;

    //Localização atual
    TLocale currentLocale;

    //Locais conhecidos
    Dictionary<string, TLocale> locales;


    //Os parâmetros de gameplay
    TGameParameters gameParameters;

    //Os parâmetros de match
    TMatchParameters matchParameters;

    //Os parâmetros dos personagens
    Dictionary<string, TCharacterParameters> characterParameters;

    //As regras de cada personagem
    Dictionary<string, TRuleSet> characterRules;

    //Todas as animações conhecidas
    Dictionary<TPair<string, int>, TAnimation> knownAnimations;

    //Os sprites das animações no modo empacotado (URG)
    Dictionary<TTrio<string, int, int>, Sprite> knownAnimationSprites_Packed;

    //As paletas conhecidas dos personagens
    Dictionary<string, List<TPaletteParameters>> knownPalettes;

    //Todas as paletes, porém em um dicionário simples
    Dictionary<string, TPaletteParameters> knownPalettesByName;


    //Os cenários conhecidos
    Dictionary<string, TScenarioParameters> knownScenarios;

    //As sprites dos cenários conhecidos
    Dictionary<TPair<string, string>, Sprite> knownScenarioSprites;



    //Os sons conhecidos
    Dictionary<string, AudioClip> knownSounds;



    //As configurações da HUD
    THUDSettings knownHUDSettings;


    //As informações do Changelog
    TChangelog knownChangelog;



    //A tabela de idiomas do teclado
    Dictionary<string, string> bSideTranslation;


    //Todas as animações conhecidas
    Dictionary<TPair<string, int>, TAnimation> knownUIAnimations;

    //Os sprites das animações no modo empacotado (URG)
    Dictionary<TTrio<string, int, int>, Sprite> knownUISprites;

    /////////////////////////////////////////////////////////

    /// <summary>
    /// <c>True</c> se o jogo estiver utilizando sons.
    /// </summary>
    public bool useSounds = true;


    /// <summary>
    /// O cenário atual.
    /// </summary>
    static StageParameters currentStage;

    /// <summary>
    /// <c>True</c> se os PNGs devem ser renderizados.
    /// </summary>
    public static readonly bool RenderPNGs;

    /// <summary>
    /// <c>True</c> se os OGGs devem ser renderizados.
    /// </summary>
    public static readonly bool RenderOGGs;

    /// <summary>
    /// Função que gera uma chave a partir de um valor.
    /// </summary>
    delegate string KeyFunction<T>(T value);

    /////////////////////////////////////////////////////////

    ///
    /// MÉTODOS DE EXPLORAÇÃO PARA CARREGAR OS ASSETS
    ///

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        //if SplashScreen or Idiomas scene, only loads jsons
        if (SceneManager.GetActiveScene().name == "SplashScreen" || SceneManager.GetActiveScene().name == "Idiomas")
        {
            // In the SplashScreen and Idiomas scenes only the JSON definitions are loaded;
            // sprites, palettes and sounds are left unloaded, so getters for those dictionaries
            // must not be reached from these scenes.
            Parallel.Invoke(ExploreJsons);
        }
        else //else Load other assets
        {
            // JSONs load first because ExploreMetaValues resolves its entries through GetValue,
            // which reads the balancing values filled in this same pass.
            ExploreJsons();
            ExploreSprites();
            ExplorePalettes();
            ExploreStreamingSounds();
            ExecuteUtils();
        }
    }

    /// <summary>
    /// Executes some utils.
    /// </summary>
    void ExecuteUtils()
    {
    }

    /// <summary>
    /// Remove os arquivos e pastas dos personagens selecionados.
    /// </summary>
    /// <param name="currentFolder">A pasta atual.</param>
    /// <param name="characters">Os personagens.</param>
    void RemoveSelectedCharacters(string currentFolder, string[] characters)
    {
        // Subfolders are emptied before the current folder is examined, because Directory.Delete
        // without the recursive flag fails on a folder that still holds anything.
        foreach (string folder in Directory.GetDirectories(currentFolder).Reverse())
        {
            RemoveSelectedCharacters(folder, characters);
        }

        foreach (string file in Directory.GetFiles(currentFolder))
        {
            // A plain substring match on the full path, so a character name that appears anywhere
            // in the path, folder names included, marks the file for deletion.
            if (characters.Any(c => file.Contains(c)))
            {
                File.Delete(file);
            }
        }

        // Throws if this folder still holds a subfolder or file whose path did not match, since
        // only empty folders can be removed this way.
        if (characters.Any(c => currentFolder.Contains(c)))
        {
            Directory.Delete(currentFolder);
        }
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    void Update()
    {
        // Shift reloads sprites, either Control reloads palettes and sounds, and no modifier
        // reloads the JSON definitions; only one group is reloaded per press.
        if (TShortcuts.ReloadAssets)
        {
            if (TShortcuts.Shift)
            {
                ExploreSprites();
            }
            else if (TShortcuts.LeftControl || TShortcuts.RightControl)
            {
                // After the first load this returns at once because knownPalettes is no longer
                // null, so the hotkey refreshes only the sounds.
                ExplorePalettes();
                ExploreStreamingSounds();
            }
            else
            {
                ExploreJsons();
            }
        }
    }

    /// <summary>
    /// Carrega os valores de BalancingValues.
    /// </summary>
    /// <returns>The values.</returns>
    Dictionary<string, float> ExploreValues()
    {
        Dictionary<string, float> balancingValues = new Dictionary<string, float>();

        foreach (TextAsset t in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/BalancingDefs"))
        {
            Dictionary<string, float> v = TAsset.FromJsonTxt<Dictionary<string, float>>(t.text);
            // Dictionary.Add throws on a key repeated across files, so every balancing key must be
            // unique over the whole BalancingDefs folder.
            v.ToList().ForEach(x => balancingValues.Add(x.Key, x.Value));
        }

        return balancingValues;
    }

    /// <summary>
    /// Carrega os valores de BalancingMetaValues.
    /// </summary>
    /// <returns>The meta values.</returns>
    Dictionary<string, float[]> ExploreMetaValues()
    {
        Dictionary<string, float[]> result = new Dictionary<string, float[]>();

        foreach (TextAsset t in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/BalancingMetaDefs"))
        {
            Dictionary<string, string> d = TAsset.FromJsonTxt<Dictionary<string, string>>(t.text);

            foreach (KeyValuePair<string, string> k in d)
            {
                // Each entry is a list of tokens; each token is either a balancing key or a number
                // literal, resolved by GetValue, and unknown tokens become 0.
                string[] v = k.Value.SplitAndTrim();
                float[] f = new float[v.Length];

                for (int i = 0; i < v.Length; i++)
                {
                    f[i] = GetValue(v[i]);
                }

                // A key repeated across the meta definition files throws here.
                result.Add(k.Key, f);
            }
        }

        return result;
    }

    /// <summary>
    /// Carrega as definições dos sparks conhecidos.
    /// </summary>
    void ExploreSparksDefinitions()
    {
        sparkParameters = new Dictionary<string, TSparkParameters>();

        foreach (TextAsset t in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/Sparks"))
        {
            Dictionary<string, TSparkParameters> s = TAsset.FromJsonTxt<Dictionary<string, TSparkParameters>>(t.text);
            // Spark names must be unique across all files in the folder, or Add throws and the
            // load stops.
            s.ToList().ForEach(x => sparkParameters.Add(x.Key, x.Value));
        }
    }

    /// <summary>
    /// Carrega as sprites compactadas (Pack).
    /// </summary>
    void ExplorePackedSprites()
    {
        // The character list is fixed here; sprites for any other source are never loaded and fall
        // back to the not-found sprite.
        var characters = new[] { "Nuno", "Sebastian", "Sparks" };
        this.knownAnimationSprites_Packed = new Dictionary<TTrio<string, int, int>, Sprite>();

        //for each personagem
        foreach (string character in characters)
        {
            //para cada PackSet
            //...aqui envolve todo tipo de problema, já que é absurdamente difícil garantir que o sistema (Windows) vai carregar em ordem alfabética :(
            foreach (TextAsset json in Resources.LoadAll<TextAsset>("Packs/" + character))
            {
                TPackerFormat json_pack = TAsset.FromJsonTxt<TPackerFormat>(json.text);
                // The texture is found by the image name in the pack metadata with ".png" removed,
                // so the sheet must sit beside its JSON in the same Resources folder.
                string tex_name = json_pack.meta.image.Replace(TDefaults.SpritePackExtension, "");
                Texture2D tex = Resources.Load<Texture2D>("Packs/" + character + "/" + tex_name);

                //cada uma das sprites
                foreach (TPackedSpriteInfo frame in json_pack.frames)
                {
                    TPair<int, int> spriteId = frame.ExtractSpriteSheetAndID();
                    // The frame rectangle is transformed with the sheet height, which suggests the
                    // pack stores top-down coordinates while Unity textures count rows from the
                    // bottom.
                    Rect inPackRect = frame.GetTransformedFrame(json_pack.meta.size.h);
                    Vector2 pivot = frame.GetPivot();
                    Sprite s;

                    // Sprites in set 0 are rebuilt onto a transparent texture of the full source
                    // size, so the trimmed frame keeps its original offset inside the full canvas.
                    if (spriteId.First == 0)
                    {
                        //fix para as sprites de número zero
                        Texture2D fix_tex = new Texture2D(frame.sourceSize.w.AsInt(), frame.sourceSize.h.AsInt(), TextureFormat.RGBA32, false);
                        Color z = Color.clear;
                        Color[] pixels = new Color[fix_tex.width * fix_tex.height];
                        for (int n = 0; n < pixels.Length; n++)
                        {
                            pixels[n] = z;
                        }

                        fix_tex.SetPixels(pixels);
                        fix_tex.Apply();


                        // The destination y flips the trim offset to bottom-up. For example, a
                        // 100-high source trimmed to 60 rows starting 10 from the top lands at 100
                        // - 60 - 10 = 30.
                        Graphics.CopyTexture(tex, 0, 0, inPackRect.x.AsInt(), inPackRect.y.AsInt(), inPackRect.width.AsInt(), inPackRect.height.AsInt(), 
                            fix_tex, 0, 0, frame.spriteSourceSize.x.AsInt(), frame.sourceSize.h.AsInt() - frame.spriteSourceSize.h.AsInt() - frame.spriteSourceSize.y.AsInt());

                        // Pixels per unit is 1, so one texel maps to one world unit.
                        s = Sprite.Create(fix_tex, new Rect(0, 0, frame.sourceSize.w.AsInt(), frame.sourceSize.h.AsInt()), pivot, 1.0f);
                    }
                    else
                    {
                        s = Sprite.Create(tex, new Rect(inPackRect.x, inPackRect.y, inPackRect.width, inPackRect.height), pivot, 1.0f);
                    }
                    // A frame that repeats the same character, set and id makes Add throw; the
                    // error is logged and the first sprite kept.
                    try
                    {
                        if (frame.ownpal)
                        {
                            // The "-P" suffix marks frames flagged ownpal; only the name changes,
                            // not the dictionary key.
                            s.name = string.Format("{0} {1}-{2}-P", character, spriteId.First, spriteId.Second);
                        }
                        else
                        {
                            s.name = string.Format("{0} {1}-{2}", character, spriteId.First, spriteId.Second);
                        }
                        this.knownAnimationSprites_Packed.Add(new TTrio<string, int, int>(character, spriteId.First, spriteId.Second), s);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(string.Format("{0} {1}-{2}", character, spriteId.First, spriteId.Second));
                        Debug.Log(e.Message);
                        Debug.Log("Erro");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carrega as animações
    /// </summary>
    void ExploreAnimations()
    {
        var characters = new[] { "Nuno", "Sebastian", "Sparks" };

        foreach (string character in characters)
        {
            //anims próprias do personagem
            foreach (TextAsset json in Resources.LoadAll<TextAsset>("Animations/" + character))
            {
                TAnimation anim = TAsset.FromJsonTxt<TAnimation>(json.text);
                // Character-specific animations are stored first so the Default pass below can
                // skip any id the character already defines.
                knownAnimations[new TPair<string, int>(character, anim.Id)] = anim;
                // Ids are zero-padded to three digits for the asset name. For example, 7 becomes
                // "007".
                anim.InitializeAsset(anim.Id.ToString("D3"));
                anim.IsUIAnimation = false;
            }

            foreach (TextAsset json in Resources.LoadAll<TextAsset>("Animations/Default"))
            {
                TAnimation anim = TAsset.FromJsonTxt<TAnimation>(json.text);
                TPair<string, int> key = new TPair<string, int>(character, anim.Id);
                // Each Default JSON is parsed again for every character, so each character gets
                // its own TAnimation instance whose CHAR placeholders can be replaced
                // independently.
                if (knownAnimations.ContainsKey(key) == false)
                {
                    knownAnimations[key] = anim;

                    foreach (TAnimationEvent @event in anim.Events)
                    {
                        if (@event.Type == TAnimationEventType.Sound)
                        {
                            // Only sound events are rewritten. "CHAR" is replaced everywhere in
                            // the string, not just at the start.
                            if (@event.Data.StartsWith("CHAR"))
                            {
                                @event.Data = @event.Data.Replace("CHAR", character);
                            }

                            if (@event.Sounds.StartsWith("CHAR"))
                            {
                                @event.Sounds = @event.Sounds.Replace("CHAR", character);
                            }
                        }
                    }

                    anim.InitializeAsset(anim.Id.ToString("D3"));
                    anim.IsUIAnimation = false;
                }
            }
        }
    }

    /// <summary>
    /// Carrega os locais conhecidos.
    /// </summary>
    Dictionary<string, TLocale> LoadLocales()
    {
        Dictionary<string, TLocale> knownLocales = new Dictionary<string, TLocale>();

        foreach (TextAsset txt in Resources.LoadAll<TextAsset>("Locale"))
        {
            TLocale locale = TAsset.FromJsonTxt<TLocale>(txt.text);
            locale.InitializeAsset(txt.name);
            // Locales are keyed by EnglishName, not by file name. A later file with the same
            // EnglishName silently replaces an earlier one.
            knownLocales[locale.EnglishName] = locale;
        }

        return knownLocales;
    }

    /// <summary>
    /// Carrega todos os jsons de uma pasta.
    /// </summary>
    Dictionary<string, T> LoadJsonList<T>(string folder) where T : TAsset
    {
        Dictionary<string, T> txts = new Dictionary<string, T>();

        foreach (TextAsset t in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/" + folder))
        {
            Dictionary<string, T> fileAssets = TAsset.FromJsonTxt<Dictionary<string, T>>(t.text);
            // Files are dictionaries of key to asset, and a key repeated across files throws.
            fileAssets.ToList().ForEach(x => txts.Add(x.Key, x.Value));
        }

        return txts;
    }

    /// <summary>
    /// Carrega todos os jsons de uma pasta.
    /// </summary>
    Dictionary<string, T> LoadJsonListByFileName<T>(string folder) where T : TAsset
    {
        Dictionary<string, T> txts = new Dictionary<string, T>();

        foreach (TextAsset txt in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/" + folder))
        {
            // One asset per file, keyed by the asset's file name; duplicate names throw.
            T t = TAsset.FromJsonTxt<T>(txt.text);
            t.InitializeAsset(txt.name);
            txts.Add(txt.name, t);
        }

        return txts;
    }

    /// <summary>
    /// Carrega o primeiro json de uma pasta.
    /// </summary>
    T LoadJson<T>(string folder) where T : TAsset
    {
        // Only the first asset Resources returns is used, and with several files that order is not
        // guaranteed. An empty folder returns null.
        foreach (TextAsset txt in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/" + folder))
        {
            T t = TAsset.FromJsonTxt<T>(txt.text);
            t.InitializeAsset(txt.name);
            return t;
        }

        return null;
    }

    /// <summary>
    /// Carrega todos os rulesets.
    /// </summary>
    Dictionary<string, TRuleSet> LoadCharacterRules()
    {
        Dictionary<string, TRuleSet> ret = new Dictionary<string, TRuleSet>();

        foreach (TextAsset txt in Resources.LoadAll<TextAsset>("ParametersAndDefinitions/Rules"))
        {
            TRuleSet ruleSet = TAsset.FromJsonTxt<TRuleSet>(txt.text);
            ruleSet.InitializeAsset(txt.name);
            // Rule sets are keyed by the Character field inside the JSON; the last file for a
            // character wins.
            ret[ruleSet.Character] = ruleSet;
        }

        return ret;
    }

    ///
    /// VETOR DE EXPLORAÇÃO / EXPLORATION
    ///

    /// <summary>
    /// Explorador de Sprites.
    /// </summary>
    public void ExploreSprites()
    {
        ExplorePackedSprites();
    }

    /// <summary>
    /// Explora as paletas disponíveis.
    /// </summary>
    public void ExplorePalettes()
    {
        // Palettes load only once per instance; later calls, including the reload hotkey, keep the
        // first result.
        if (knownPalettes != null)
            return;

        knownPalettes = new Dictionary<string, List<TPaletteParameters>>();
        knownPalettesByName = new Dictionary<string, TPaletteParameters>();

        string[] characters = new[] { "Nuno", "Sebastian" };

        foreach (string c in characters)
        {
            foreach (Texture2D tex in Resources.LoadAll<Texture2D>("Palettes/" + c))
            {
                List<TPaletteParameters> characterPalettes;
                if (knownPalettes.ContainsKey(c))
                {
                    characterPalettes = knownPalettes[c];
                }
                else
                {
                    characterPalettes = new List<TPaletteParameters>();
                    knownPalettes[c] = characterPalettes;
                }

                // LoadPalette expects texture names of the form character_num_color and throws on
                // names with fewer than three underscore-separated parts.
                TPaletteParameters pal = LoadPalette(tex);
                characterPalettes.Add(pal);

                // Palette texture names must be unique across characters, or Add throws.
                knownPalettesByName.Add(tex.name, pal);
            }
        }
    }

    /// <summary>
    /// Explora os jsons disponíveis.
    /// </summary>
    public void ExploreJsons()
    {
        // The animation table is replaced before the other loads, so a reload drops animations
        // removed from disk instead of keeping stale ones.
        this.knownAnimations = new Dictionary<TPair<string, int>, TAnimation>();

        // values must be assigned before ExploreMetaValues, which calls GetValue on this instance.
        this.values = ExploreValues();
        this.metaValues = ExploreMetaValues();
        soundParameters = LoadJsonList<TSoundParameters>("SoundsDefs");
        this.ExploreSparksDefinitions();
        effectParameters = LoadJsonList<TEffectParameters>("PaletteEffects");

        locales = LoadLocales();
        // The chosen language's locale must exist, or the indexer throws and the rest of the JSON
        // load is skipped.
        currentLocale = locales[TVersusLoader.DefaultLanguage.ToString()];

        gameParameters = LoadJson<TGameParameters>("GameParams");

        matchParameters = LoadJson<TMatchParameters>("MatchParams");

        characterParameters = LoadJsonListByFileName<TCharacterParameters>("Chars");

        characterRules = LoadCharacterRules();

        this.ExploreAnimations();
    }

    /// <summary>
    /// Explora os sons disponíveis.
    /// </summary>
    public void ExploreResourceSounds()
    {
        if (knownSounds != null)
        {
            // The old clips are destroyed before the table is replaced, so a reload does not keep
            // the previous AudioClips alive.
            knownSounds.DestroyAndCollect();
        }

        knownSounds = new Dictionary<string, AudioClip>();
        string[] sources = new[] { "SFX" };

        foreach (string s in sources)
        {
            foreach (AudioClip c in Resources.LoadAll<AudioClip>("Sounds/" + s))
            {
                knownSounds[s + " " + c.name] = c;
            }
        }
    }

    /// <summary>
    /// Explora os sons disponíveis.
    /// </summary>
    public void ExploreStreamingSounds()
    {
        if (knownSounds != null)
        {
            knownSounds.DestroyAndCollect();
        }

        knownSounds = new Dictionary<string, AudioClip>();

        foreach (TFile t in TFileSystem.ListFiles(TDefaults.SoundsFolder, TDefaults.SoundFileExtension, true))
        {
            // Keys are the source plus the file name without extension. A .wav with the same key
            // as an .ogg replaces it, because the .wav loop runs second.
            knownSounds[t.Source + " " + t.NameWithoutExtension] = TFileSystem.LoadSound(t.Path);
        }

        foreach (TFile t in TFileSystem.ListFiles(TDefaults.SoundsFolder, ".wav", true))
        {
            knownSounds[t.Source + " " + t.NameWithoutExtension] = TFileSystem.LoadSound(t.Path);
        }
    }

    /////////////////////////////////////////////////////////

    ///
    /// GETTERS
    ///

    /// <summary>
    /// Retorna um valor chave de BalancingValues
    /// </summary>
    public static float GetValue(string key)
    {
        // Null or empty keys count as 0 without logging.
        if (string.IsNullOrEmpty(key))
            return 0;

        if (TAssets.Instance.values.ContainsKey(key))
            return TAssets.Instance.values[key];

        float number;
        // A numeric token is parsed with the invariant culture so "0.5" reads the same on every
        // system locale, then cached as its own key for later lookups.
        if (float.TryParse(key, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            TAssets.Instance.values.Add(key, number);
            return number;
        }
        else
        {
            TAssets.Instance.LogWarning("A sigla '" + key + "' não foi encontrada");
            return 0;
        }
    }

    /// <summary>
    /// Retorna um valor chave meta de BalancingMetaValues
    /// </summary>
    public static float[] GetMetaValue(string key)
    {
        if (string.IsNullOrEmpty(key))
            return null;

        if (TAssets.Instance.metaValues.ContainsKey(key))
            return TAssets.Instance.metaValues[key];

        return null;
    }

    /// <summary>
    /// Retorna um spark com base no seu parâmetro chave.
    /// </summary>
    public static TSparkParameters GetSparkParameters(string spark)
    {
        if (string.IsNullOrEmpty(spark))
            return null;
        if (TAssets.Instance.sparkParameters == null)
            return null;

        if (TAssets.Instance.sparkParameters.ContainsKey(spark))
        {
            return TAssets.Instance.sparkParameters[spark];
        }
        else
        {
            int sparkId;

            // A name that parses as an integer becomes a single-spark definition with that id, and
            // it is cached.
            if (int.TryParse(spark, out sparkId))
            {
                TSparkParameters p = new TSparkParameters();
                p.Sparks = new int[] { sparkId };
                TAssets.Instance.sparkParameters.Add(spark, p);
                return p;
            }
            else
            {
                // The missing-spark warning is held back during the first frames, when lookups can
                // run before the definitions are ready.
                if (TTime.CurrentFrame > 1)
                {
                    TAssets.Instance.LogWarning("O spark '" + spark + "' não foi encontrado");
                }

                return null;
            }
        }
    }

    /// <summary>
    /// Retorna um som.
    /// </summary>
    public static TSoundParameters GetSoundParameters(string sound)
    {
        if (string.IsNullOrEmpty(sound))
            return null;

        if (TAssets.Instance.soundParameters.ContainsKey(sound))
        {
            return TAssets.Instance.soundParameters[sound];
        }
        else
        {
            // An unknown name is taken as the clip name itself, and the new entry is cached so
            // later lookups reuse it.
            TSoundParameters s = new TSoundParameters();
            s.SoundClip = sound;

            s.InitializeAsset(sound);
            TAssets.Instance.soundParameters.Add(sound, s);
            return s;
        }
    }

    /// <summary>
    /// Retorna um efeito de paleta conhecido com base no nome.
    /// </summary>
    public static TEffectParameters GetPaletteEffect(string effect)
    {
        if (string.IsNullOrEmpty(effect))
            return null;

        if (TAssets.Instance.effectParameters.ContainsKey(effect))
        {
            return TAssets.Instance.effectParameters[effect];
        }
        else
        {
            TAssets.Instance.LogWarning("O efeito de paleta '" + effect + "' não foi encontrado");
            return null;
        }
    }

    /// <summary>
    /// Retorna o locale atual do jogo.
    /// </summary>
    public static TLocale GetCurrentLocale()
    {
        return TAssets.Instance.currentLocale;
    }

    /// <summary>
    /// Seta a localização atual do jogo.
    /// </summary>
    public static void SetCurrentLocale(string language)
    {
        TAssets.Instance.currentLocale = GetLocale(language);
    }

    /// <summary>
    /// Obtém o locale do jogo com base no nome do idioma.
    /// </summary>
    public static TLocale GetLocale(string language)
    {
        if (TAssets.Instance.locales.ContainsKey(language))
        {
            return TAssets.Instance.locales[language];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Retorna os parâmetros de gameplay.
    /// </summary>
    public static TGameParameters GetGameParameters()
    {
        return TAssets.Instance.gameParameters;
    }

    /// <summary>
    /// Retorna os parâmetros de gameplay.
    /// </summary>
    public static TMatchParameters GetMatchParameters()
    {
        return TAssets.Instance.matchParameters;
    }

    /// <summary>
    /// Retorna os parâmetros gerais de um personagem
    /// </summary>
    public static TCharacterParameters GetCharacterParameters(string character)
    {
        // Throws KeyNotFoundException for an unknown character, unlike the getters that return
        // null or a fallback.
        return TAssets.Instance.characterParameters[character];
    }

    /// <summary>
    /// Retorna o conjunto de regras de um personagem.
    /// </summary>
    public static TRuleSet GetCharacterRules(string character)
    {
        return TAssets.Instance.characterRules[character];
    }

    /// <summary>
    /// Retorna a sprite de uma animação.
    /// </summary>
    public static Sprite GetAnimationSprite(string source, int spriteSet, int spriteId)
    {
        TTrio<string, int, int> spriteKey = new TTrio<string, int, int>(source, spriteSet, spriteId);
        if (TAssets.Instance.knownAnimationSprites_Packed.ContainsKey(spriteKey))
        {
            return TAssets.Instance.knownAnimationSprites_Packed[spriteKey];
        }
        else if (spriteSet == 0)
        {
            return null;
        }
        else
        {
            return TDefaults.Instance.FileNotFoundTexture;
        }
    }

    /// <summary>
    /// Determina se uma determinada animação existe no Asset Assets.
    /// </summary>
    public static bool AnimationExists(string source, int animationId)
    {
        TPair<string, int> p = new TPair<string, int>(source, animationId);
        return TAssets.Instance.knownAnimations.ContainsKey(p);
    }

    /// <summary>
    /// Obtém uma animação do Asset Assets.
    /// </summary>
    public static TAnimation GetAnimation(string source, int animationId)
    {
        TPair<string, int> key = new TPair<string, int>(source, animationId);
        if (TAssets.Instance.knownAnimations.ContainsKey(key))
        {
            return TAssets.Instance.knownAnimations[key];
        }

        TAssets.Instance.LogError(string.Format("Não existe arquivo com a animação: {0}_{1}. Uma animação nula será utilizada no lugar.", source, animationId));
        TAnimation anim = new TAnimation(source, "Null Animation", animationId);
        anim.Loop = false;
        // The placeholder holds one four-tick frame showing sprite set 0, id 1, stored at frames
        // index 4.
        TFrame f = new TFrame(TAnimationLayer.M) { Duration = 4, SpriteSet = 0, SpriteId = 1 };
        anim.Frames[4].Add(f);
        return anim;
    }

    /// <summary>
    /// Retorna as paletas conhecidas de um personagem.
    /// </summary>
    public static List<TPaletteParameters> GetPalettes(string character)
    {
        if (TAssets.Instance.knownPalettes.ContainsKey(character))
        {
            return TAssets.Instance.knownPalettes[character];
        }
        else
        {
            List<TPaletteParameters> l = new List<TPaletteParameters>();
            l.Add(TPaletteParameters.GetDefaultPalette());
            return l;
        }
    }

    /// <summary>
    /// Retorna uma paleta com base no seu nome.
    /// </summary>
    public static TPaletteParameters GetPalette(string paletteName)
    {
        if (TAssets.Instance.knownPalettesByName.ContainsKey(paletteName))
        {
            return TAssets.Instance.knownPalettesByName[paletteName];
        }
        else
        {
            TAssets.Instance.LogError("A paleta '" + paletteName + "' não foi encontrada, retornando a paleta padrão.");
            return TPaletteParameters.GetDefaultPalette();
        }
    }

    /// <summary>
    /// Retorna o estágio atual.
    /// </summary>
    public static StageParameters GetScenario()
    {
        if (currentStage == null)
        {
            // The stage found in the scene is cached in a static field and is not reset when the
            // scene changes.
            currentStage = FindObjectOfType<StageParameters>();
        }

        return currentStage;
    }

    /// <summary>
    /// Retorna um dicionário com os cenários conhecidos.
    /// </summary>
    public static Dictionary<string, TScenarioParameters> GetKnownScenarios()
    {
        return TAssets.Instance.knownScenarios;
    }

    /// <summary>
    /// Retorna a sprite de um cenário.
    /// </summary>
    public static Sprite GetScenarioSprite(string scenarioName, string spriteName)
    {
        TPair<string, string> p = new TPair<string, string>(scenarioName, spriteName);
        if (TAssets.Instance.knownScenarioSprites.ContainsKey(p))
        {
            return TAssets.Instance.knownScenarioSprites[p];
        }

        TAssets.Instance.LogError("O sprite '" + spriteName + "' do cenário " + scenarioName + " não foi encontrado.");
        return null;
    }

    ///
    /// CARREGAMENTO DE SONS
    ///

    /// <summary>
    /// Retorna um efeito sonoro nativo.
    /// </summary>
    public static AudioClip GetSoundClip(string clip)
    {
        try
        {
            // Any exception, including knownSounds still being null before sounds load, falls
            // through to the not-found clip.
            if (TAssets.Instance.knownSounds.ContainsKey(clip))
            {
                return TAssets.Instance.knownSounds[clip];
            }
        } catch (Exception) {
        }

        return TDefaults.Instance.FileNotFoundAudio;
    }

    /// <summary>
    /// Retorna as configurações da HUD.
    /// </summary>
    public static THUDSettings GetTHUDSettings()
    {
        return TAssets.Instance.knownHUDSettings;
    }

    /// <summary>
    /// Retorna as informações do changelog.
    /// </summary>
    public static TChangelog GetTChangelog()
    {
        return TAssets.Instance.knownChangelog;
    }

    ///
    /// CARREGAMENTO DE CONTEÚDO
    ///

    /// <summary>
    /// Carrega uma sprite de um determinado caractere.
    /// </summary>
    Sprite LoadAnimationSprite(string file, string character, int spriteSet, int spriteId)
    {
        Texture2D tex = TFileSystem.LoadImage(file);

        Vector2 pivot;
        SpriteMeshType meshType;

        // Full 640x480 images get a fixed off-center pivot and a tight mesh; every other size is
        // centered with a full-rectangle mesh.
        if (tex.width == 640 && tex.height == 480)
        {
            pivot = new Vector2(0.396875f, 0.28125f);
            meshType = SpriteMeshType.Tight;
        }
        else
        {
            pivot = new Vector2(0.5f, 0.5f);
            meshType = SpriteMeshType.FullRect;
        }

        Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, 1.0f, 0, meshType);
        s.name = string.Format("{0} {1}-{2}", character, spriteSet, spriteId);

        return s;
    }

    /// <summary>
    /// Carrega uma Palette.
    /// </summary>
    TPaletteParameters LoadPalette(Texture2D tex)
    {
        //NOME: 
        //[NOME DO CHARACTER]_[NUM]_[COR]
        //--0|------1------|-2-
        //--->>> 3 PARTES

        string[] parts = tex.name.Split('_');
        int paletteNumber = 0;
        // Only the first two characters after the first underscore are read as the palette number,
        // so a shorter segment throws; a non-numeric one leaves 0.
        int.TryParse(parts[1].Substring(0, 2), out paletteNumber);
        string colorCut = parts[2];
        Color color = Color.white;
        // The third part is read as an HTML hex color; if it fails to parse, the color stays white.
        if (ColorUtility.TryParseHtmlString("#" + colorCut, out Color parsed))
            color = parsed;

        return new TPaletteParameters()
        {
            FileName = tex.name,
            Character = parts[0],
            Palette = tex,
            PaletteNumber = paletteNumber,
            PaletteColor = color
        };
    }

    /////////////////////////////////////////////////////////
}
