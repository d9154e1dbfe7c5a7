/*
 * Turns a screenplay read as JSON into a Word document by filling tagged content controls in a
 * .docx template. Main reads the JSON, deserializes it into the Juben object graph (cover,
 * summary, actors, scenes and note, most of them holding Param rows), packs it with the template
 * bytes into a DocumentGenerationInfo and hands that to JubenToWordConverter, whose
 * GenerateDocument result is written to disk. The converter's tag map classes each control tag as
 * a container, a repeating template or a single field, and the matching handler runs for each
 * control. Data flows downward: containers pass one section of the Juben to their children,
 * repeating templates pass each list item to a copy of themselves, and field handlers read one
 * property of whatever object arrives, so each tag must sit inside a control that supplies the
 * type its case casts to.
 */
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json;
using WordDocumentGenerator.Library;
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;


namespace JubenToWordConverter
{
    /// <summary>
    /// Root of the data graph; the object placed in DocumentGenerationInfo.DataContext reaches the
    /// container handler, which casts it to Juben and hands one property per section to the
    /// controls inside that container.
    /// </summary>
    public class Juben
    {
        public Cover Cover { get; set; }
        public Summary Summary { get; set; }
        public List<Actor> Actors { get; set; }
        public List<Scene> Scenes { get; set; }
        public Note Note { get; set; }
        /// <summary>
        /// Builds a complete in-memory sample with every section filled, including scene params of
        /// all six types the scene handlers match, which makes it usable as test data or as a model
        /// for the JSON shape that getFromJsonStr expects.
        /// </summary>
        public static Juben getDefault()
        {
            Juben juben = new Juben();
            juben.Cover = new Cover { Name="最后一博", Author="王小明", Source="根据同名小说改编剧",
                Type="电影", Style="都市", PublishDate="2015-6-28",
                Contact="QQ:10000001", Copyright="商业版权" };
            juben.Summary = new Summary { ShortSummary="城市是一生最初苍老", Params = new List<Param>
                                                                    {
                                                                    new Param{Type="action", 
                                                                    Text="人们带着梦想来到大都市，他们在那儿加速长大、蜕变，苍老，少数人获得了鲜花与掌声，但大多数人仍是你我喜闻乐见的大街上行色匆匆的陌生面孔，在这五彩斑斓的都市里，有几个人会记得自己曾有过的初衷。"},
                                                                    new Param{Type="action",                                                                    Text="本微电影记录了有志青年邵一凡与他的朋友们满怀激情地来到深圳这个大熔炉，从丢失钱包到丢失朋友，丢失女朋友并最终丢失信仰的短短十年，刻画了欲望都市逼迫它的子民加速成长的残酷。"}
                                                                    }
            };
            // Each actor feeds one copy of the Actor template, where ActorSummary and
            // ActorDescription are copied verbatim into their controls.
            juben.Actors = new List<Actor> 
                                {
                                    new Actor { ActorSummary="邵一凡 主角 22 男 大学，教师", ActorDescription="热心教育事业同样热衷公益的有志青年，从丢失钱包到丢失朋友，女朋友，生活令他一点点的发生蜕变。10年后，成为半头白发，闷头赚钱的成功商人。"},
                                    new Actor { ActorSummary="羽墨 22 女 配角 大学，文秘", ActorDescription="邵一凡女友，爱他却不甘他的平凡，用一种极端的方式激励邵一凡走向现实却也因此让双方永难交叉。10年后成为高级白领。"},
                                    new Actor { ActorSummary="杨肖肖  22 女  大学，法律 邵一凡老乡兼同学", ActorDescription="因职业的关系在大城市最先获得发展机会，却也因此造成三人之间的隔阂，10年后成为知名大律师。"}
                                } ;
            // Scene 1 uses every Param type the field handlers check (transitionleft, character,
            // action, parenthetical, dialogue, transitionright), so each typed control in the
            // param row gets exercised once.
            juben.Scenes = new List<Scene> {
                 new Scene {SceneNumber=1,        
                            SceneTitle="内景。邵一凡办公室 — 日",
                            Params = new List<Param> 
                                    {
                                     new Param{Type="transitionleft",Text="淡入"},
                                            new Param{Type="character",Text="一组蒙大奇"},
                                            new Param{Type="action",Text="工厂，印刷车间，庞大的印刷机械隆隆作响，一张一张的书页从机器下面吐出来。书页隐约可辨识是一些流行的网络文学。\n\n仓库外，工人们有序地将仓库内包装好的书籍送到等在外面的货车上。工人们穿着工衣，货车上标记“深圳市风帆印刷厂”。\n\n货车疾驰在马路上。马路上有标牌“深南大道”。货车在一气派的大楼下停下。\n\n办公室前台，漂亮的前台小姐，墙上“深圳市风帆图书发行公司”。\n\n办公室过道第一间，标牌”市场部“，市场部象kfc一样布置的小会客桌，一些穿着制服的市场部员工与客户在沟通，签订合同。市场部里人来人往。\n\n穿过市场部后的财务部，人事部等，到达办公室底部的“董事长办公室“，一个人靠在硕大的大班椅上作沉思状。他背对着我们，首先映入眼帘的是他的满头白发。镜头慢慢转过来，他手中拿着一张名片，名片是一位叫羽墨的女子，头衔是人事总监。"},
                                         new Param{Type="character",Text="邵一凡:"},
                                            new Param{Type="parenthetical",Text="(旁白，酌情断续加入)"},
                                            new Param{Type="dialogue",Text="我今年35岁，闯深圳已经13年。我叫邵一凡，朋友圈里都叫我”邵白头“，比大多数人少白头的人幸运一点的是，我已经拥有两家公司，是大龄女青年眼中的钻石王老五。每次相亲的时候，她们会很应景的说：瞧你，为了工作这么拼命，头发都白了。其实，若让我追寻这白发的起源，这第一根白发，是一个叫羽墨的女子。"},
                                            new Param{Type="transitionright",Text="淡出"}
                                    }
                 },
                 new Scene {SceneNumber=2,        
                            SceneTitle="内景。深圳市机场，大厅 — 日",
                            Params = new List<Param> 
                                    {
                                            new Param{Type="action",Text="邵一凡换好登机牌，走向登机口，抬头看见机场电视的大屏幕上正在播放一个采访节目，被采访人正在侃侃而谈，屏幕下唯一的观众羽墨也看的聚精会神。邵一凡仅一个手包，无行李，羽墨身边放着一个精致的拉杆箱，电视里，被采访人下方的字幕为：知名律师林肖肖。\n\n雨墨看了看表，握住拉杆箱，转身，正好迎上邵一凡凛凛的目光，两人均吃惊，激动。"},
                                            new Param{Type="character",Text="羽墨"},
                                            new Param{Type="dialogue",Text="出差？"},
                                            new Param{Type="character",Text="邵一凡"},
                                            new Param{Type="parenthetical",Text="(迟疑)"},
                                            new Param{Type="dialogue",Text="嗯……你呢，去哪儿？"},
                                            new Param{Type="character",Text="羽墨"},
                                            new Param{Type="dialogue",Text="南京"},
                                            new Param{Type="action",Text="羽墨路过邵一凡身边，邵一凡拉住，然后抱住了她，羽墨眼中含泪。"}

                                    }
                 }
            };
            // Note params are typed "action", but the NoteText handler ignores Type, so any value
            // would render the same.
            juben.Note = new Note   {
                            Params = new List<Param>
                                    {
                                        new Param {Type="action",Text="这是一个测试性的写作文档"},
                                        new Param {Type="action",Text="邵一凡换好登机牌，走向登机口，抬头看见机场电视的大屏幕上正在播放一个采访节目，被法那么多，为什么偏偏是!"}
                                    }
            };
            return juben;
        }
        /// <summary>
        /// Newtonsoft matches JSON property names to these properties case-insensitively by
        /// default; properties absent from the JSON stay null, or 0 for SceneNumber, and the
        /// handlers either remove the matching controls or stop early when that happens.
        /// </summary>
        public static Juben getFromJsonStr(string jsonStr)
        {
            Juben o = JsonConvert.DeserializeObject<Juben>(jsonStr);
            // This prints the type name only, since Juben does not override ToString, and an empty
            // line if the JSON is the literal null.
            Console.WriteLine(o?.ToString());
            return o;
        }


    }

    /// <summary>
    /// Every value is a string copied verbatim into the cover control whose tag matches;
    /// PublishDate feeds the control tagged Date, with no date parsing, so "2015-6-28" appears
    /// exactly as written.
    /// </summary>
    public class Cover
    {
        public String Name { get; set; }
        public String Author { get; set; }
        public String Source { get; set; }
        public String Type { get; set; }
        public String Style { get; set; }
        public String PublishDate { get; set; }
        public String Contact { get; set; }
        public String Copyright { get; set; }
    }
    /// <summary>
    /// ShortSummary fills a single control, while each Param in Params gets its own copy of the
    /// ParamSummary template, where its Text fills SummaryText.
    /// </summary>
    public class Summary
    {
        public String ShortSummary { get; set; }
        public List<Param> Params { get; set; }
    }
    /// <summary>
    /// Holds only Params; each one becomes a copy of the ParamNote template with its Text placed in
    /// NoteText.
    /// </summary>
    public class Note
    {
        public List<Param> Params { get; set; }
    }
    /// <summary>
    /// One Actor is the data context of one Actor template copy; a null or empty property removes
    /// that control from the copy.
    /// </summary>
    public class Actor
    {
        public String ActorSummary { get; set; }
        public String ActorDescription { get; set; }
    }
    /// <summary>
    /// The Scene object is the data context of one Scene template copy, so SceneTitle, SectionName,
    /// SceneNumber and the nested ParamScene template inside it all read from it. SceneNumber is an
    /// int, so a scene missing from the JSON's number field gets 0 and its number control is
    /// removed.
    /// </summary>
    public class Scene
    {
        public String SectionName { get; set; }
        public String SectionSummary { get; set; }
        public String SceneTitle { get; set; }
        public int SceneNumber { get; set; }
        public List<Param> Params { get; set; }
    }
    /// <summary>
    /// Type decides which typed control in a scene param row keeps its content; the handlers
    /// compare it case-sensitively with "action", "character", "parenthetical", "dialogue",
    /// "transitionleft" and "transitionright", so "Dialogue" or "ACTION" fills none of them and
    /// every typed control in that row is removed.
    /// </summary>
    public class Param
    {
        public String Type { get; set; }
        public String Text { get; set; }
    }

    class Program
    {
        /// <summary>
        /// Both files are required: a missing sbt.txt or template makes ReadAllText or ReadAllBytes
        /// throw before any output is written.
        /// </summary>
        static void Main(string[] args)
        {
            // This relative path resolves against the current working directory, while the
            // template below is looked up beside the executable, so the two can come from
            // different folders when the program is started elsewhere.
            string jsonStr = System.IO.File.ReadAllText("sbt.txt");
            Console.Write(jsonStr);
            // Converts the script with the template beside the program and writes Juben.docx to
            // the working directory.
            Juben juben = Juben.getFromJsonStr(jsonStr);
            string templateName = System.IO.Path.Combine(AppContext.BaseDirectory, "JubenTemplate.docx");
            // The strings "Juben" and "1.0" only go into the document metadata;
            // IsDataBoundControls is passed as false.
            DocumentGenerationInfo generationInfo = GetDocumentGenerationInfo("Juben", "1.0", juben, templateName, false);
            JubenToWordConverter converter = new JubenToWordConverter(generationInfo);
            WriteOutputToFile("Juben.docx", templateName, converter.GenerateDocument());
            Console.WriteLine("Press any key to exit ...");
            Console.ReadKey();
        }
        /// <summary>
        /// Reads the whole template into memory here, so the generator works on a byte copy and the
        /// template file itself is never written.
        /// </summary>
        private static DocumentGenerationInfo GetDocumentGenerationInfo(string docType, string docVersion, object dataContext, string fileName, bool useDataBoundControls)
        {
            return new DocumentGenerationInfo
                       {
                           Metadata = new DocumentMetadata { DocumentType = docType, DocumentVersion = docVersion },
                           DataContext = dataContext,
                           TemplateData = System.IO.File.ReadAllBytes(fileName),
                           IsDataBoundControls = useDataBoundControls
                       };
        }
        /// <summary>
        /// WriteAllBytes replaces any existing file of the same name without asking, so each run
        /// overwrites the previous Juben.docx.
        /// </summary>
        private static void WriteOutputToFile(string fileName, string templateName, byte[] fileContents)
        {
            System.IO.File.WriteAllBytes(fileName, fileContents);
            Console.WriteLine(string.Format("Created {0} from template {1}", fileName, templateName));
        }
        
    }
    

    /// <summary>
    /// Supplies the tag classification and the three fill handlers that the DocumentGenerator base
    /// class calls while walking the template. The tag constants below must equal the tags set on
    /// the template's content controls, since every handler dispatches on the tag read from the
    /// control.
    /// </summary>
    public class JubenToWordConverter : DocumentGenerator
    {
        #region PlaceHolder Tags
        //placeholders of containers
        protected const string PlaceholderJubenCover = "JubenCover";
        protected const string PlaceholderJubenSummary = "JubenSummary";
        protected const string PlaceholderJubenActors = "JubenActors";
        protected const string PlaceholderJubenBody = "JubenBody";
        protected const string PlaceholderJubenNote = "JubenNote";
        //placeholders of recursive collections
        protected const string PlaceholderActor = "Actor";
        protected const string PlaceholderScene = "Scene";
        protected const string PlaceholderParamSummary = "ParamSummary";
        protected const string PlaceholderParamNote = "ParamNote";
        protected const string PlaceholderParamScene = "ParamScene";
        //cover
        protected const string PlaceholderCoverName = "Name";
        /// <summary>
        /// The cover cases cast the data context to Cover, so these generic tags such as Type and
        /// Name may only appear inside the JubenCover container; placed under a scene or param row,
        /// the cast yields null and the property read throws.
        /// </summary>
        protected const string PlaceholderCoverAuthor = "Author";
        protected const string PlaceholderCoverSource = "Source";
        protected const string PlaceholderCoverType = "Type";
        protected const string PlaceholderCoverStyle = "Style";
        protected const string PlaceholderCoverDate = "Date";
        protected const string PlaceholderCoverContact = "Contact";
        protected const string PlaceholderCoverCopyright = "Copyright";
        //summary
        protected const string PlaceholderShortSummary = "ShortSummary";
        protected const string PlaceholderSummaryText = "SummaryText";
        //actor
        protected const string PlaceholderActorSummary = "ActorSummary";
        protected const string PlaceholderActorDescription = "ActorDescription";

        //scene
        protected const string PlaceholderSceneTitle = "SceneTitle";
        /// <summary>
        /// SectionName, SceneTitle and SceneNumber cast to Scene and belong directly inside the
        /// Scene template; the Param-typed tags from ActionText on belong inside the ParamScene
        /// template.
        /// </summary>
        protected const string PlaceholderSectionName = "SectionName";
        protected const string PlaceholderActionText = "ActionText";
        protected const string PlaceholderSceneNumber = "SceneNumber";
        protected const string PlaceholderParamParenthetical = "ParamParenthetical";
        protected const string PlaceholderParamDialogue = "ParamDialogue";
        protected const string PlaceholderParamCharacter = "ParamCharacter";
        protected const string PlaceholderParamTransitionLeft = "ParamTransitionLeft";
        protected const string PlaceholderParamTransitionRight = "ParamTransitionRight";
        //note
        protected const string PlaceholderNoteText = "NoteText";
        #endregion

        /// <summary>
        /// All state lives in the base class; the generation info carries the template bytes and
        /// the Juben used as the root data context.
        /// </summary>
        public JubenToWordConverter(DocumentGenerationInfo generationInfo)
            : base(generationInfo)
        {
        }

        /// <summary>
        /// Builds a new map each call; Dictionary.Add throws ArgumentException on a repeated key,
        /// so every tag constant must stay distinct. The map has 32 entries: 5 containers, 5
        /// repeating templates and 22 single fields.
        /// </summary>
        protected override Dictionary<string, PlaceHolderType> GetPlaceHolderTagToTypeCollection()
        {
            var dicPlaceHolderType = new Dictionary<string, PlaceHolderType>();
            // Container tags group a section of the template and pass one property of the Juben to
            // their children.
            dicPlaceHolderType.Add(PlaceholderJubenCover, PlaceHolderType.Container);
            dicPlaceHolderType.Add(PlaceholderJubenSummary, PlaceHolderType.Container);
            dicPlaceHolderType.Add(PlaceholderJubenActors, PlaceHolderType.Container);
            dicPlaceHolderType.Add(PlaceholderJubenBody, PlaceHolderType.Container);
            dicPlaceHolderType.Add(PlaceholderJubenNote, PlaceHolderType.Container);

            // Recursive tags mark a template that is repeated once per item of a list and then
            // removed.
            dicPlaceHolderType.Add(PlaceholderActor, PlaceHolderType.Recursive);
            dicPlaceHolderType.Add(PlaceholderScene, PlaceHolderType.Recursive);
            dicPlaceHolderType.Add(PlaceholderParamSummary, PlaceHolderType.Recursive);
            dicPlaceHolderType.Add(PlaceholderParamNote, PlaceHolderType.Recursive);
            dicPlaceHolderType.Add(PlaceholderParamScene, PlaceHolderType.Recursive);      
  
            
            // Non-recursive tags are single fields whose content is replaced by one property of
            // the current data context.
            dicPlaceHolderType.Add(PlaceholderCoverName, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverAuthor, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverSource, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverType, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverStyle, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverDate, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverContact, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderCoverCopyright, PlaceHolderType.NonRecursive);

            dicPlaceHolderType.Add(PlaceholderShortSummary, PlaceHolderType.NonRecursive);

            dicPlaceHolderType.Add(PlaceholderSummaryText, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderNoteText, PlaceHolderType.NonRecursive);

            dicPlaceHolderType.Add(PlaceholderActorSummary, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderActorDescription, PlaceHolderType.NonRecursive);

            dicPlaceHolderType.Add(PlaceholderSectionName, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderSceneTitle, PlaceHolderType.NonRecursive);

            dicPlaceHolderType.Add(PlaceholderActionText, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderSceneNumber, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderParamParenthetical, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderParamCharacter, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderParamDialogue, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderParamTransitionLeft, PlaceHolderType.NonRecursive);
            dicPlaceHolderType.Add(PlaceholderParamTransitionRight, PlaceHolderType.NonRecursive);

            return dicPlaceHolderType;
        }

        /// <summary>
        /// Empty on purpose: any control routed here keeps whatever the template holds.
        /// </summary>
        protected override void IgnorePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext)
        {
              
        }

        // SDTElement NonRecursive
        protected override void NonRecursivePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext)
        {

            // When any piece is missing, the control is left exactly as in the template rather
            // than removed.
            if (openXmlElementDataContext == null || openXmlElementDataContext.Element == null ||
                openXmlElementDataContext.DataContext == null)
                return;

            string tag = string.Empty, fieldValue = string.Empty;

            // Only the tag part drives the switch below; the field value read alongside it plays
            // no part in this method.
            GetTagValue(openXmlElementDataContext.Element as SdtElement, out tag, out fieldValue);

            // Both start empty, so a tag that matches no case, or a case that breaks early, falls
            // through to removal of the control at the end.
            string replaceWith = string.Empty;
            string placeHolderContentValue = string.Empty;

            //placeholders
            switch (tag)
            {
                // Each case writes the same property into both variables: one is used to rewrite
                // the control's tag, the other becomes the visible content.
                case PlaceholderCoverName:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Name;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Name;

                    break;
                case PlaceholderCoverAuthor:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Author;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Author;

                    break;
                case PlaceholderCoverSource:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Source;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Source;

                    break;
                case PlaceholderCoverType:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Type;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Type;

                    break;
                case PlaceholderCoverStyle:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Style;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Style;

                    break;
                case PlaceholderCoverDate:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).PublishDate;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).PublishDate;

                    break;
                case PlaceholderCoverContact:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Contact;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Contact;

                    break;
                case PlaceholderCoverCopyright:
                    replaceWith = (openXmlElementDataContext.DataContext as Cover).Copyright;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Cover).Copyright;

                    break;
                // ShortSummary reads from the Summary itself, whereas SummaryText and NoteText
                // read Param.Text from a param template copy without checking Type.
                case PlaceholderShortSummary:
                    replaceWith = (openXmlElementDataContext.DataContext as Summary).ShortSummary;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Summary).ShortSummary;

                    break;
                case PlaceholderSummaryText:
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderNoteText:
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderActorSummary:
                    replaceWith = (openXmlElementDataContext.DataContext as Actor).ActorSummary;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Actor).ActorSummary;

                    break;
                case PlaceholderActorDescription:
                    replaceWith = (openXmlElementDataContext.DataContext as Actor).ActorDescription;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Actor).ActorDescription;

                    break;
                case PlaceholderSceneTitle:
                    replaceWith = (openXmlElementDataContext.DataContext as Scene).SceneTitle;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Scene).SceneTitle;

                    break;
                case PlaceholderSectionName:
                    replaceWith = (openXmlElementDataContext.DataContext as Scene).SectionName;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Scene).SectionName;

                    break;
                // Zero and negative numbers are treated as absent: SceneNumber = 0 breaks out with
                // empty values and the control is removed, while SceneNumber = 3 becomes the text
                // "3".
                case PlaceholderSceneNumber:
                    int iscenenumber = (openXmlElementDataContext.DataContext as Scene).SceneNumber;
                    if (iscenenumber <= 0) break;
                    replaceWith = (openXmlElementDataContext.DataContext as Scene).SceneNumber.ToString();
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Scene).SceneNumber.ToString();

                    break;
                // A scene param row holds one control per Param type, and each copy receives a
                // single Param; the type test leaves the non-matching controls empty so they are
                // removed. For {Type="dialogue", Text="南京"}, ParamDialogue shows that text and
                // ActionText, ParamCharacter, ParamParenthetical and both transitions disappear.
                case PlaceholderActionText:
                    //Is this the action param?
                    var actionParam = openXmlElementDataContext.DataContext as Param;
                    // An exact, case-sensitive comparison; a null Type also fails it and removes
                    // the control.
                    if (actionParam.Type != "action")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderParamParenthetical:
                    //Is this the parenthetical param?
                    var parentheticalParam = openXmlElementDataContext.DataContext as Param;
                    if (parentheticalParam.Type != "parenthetical")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderParamCharacter:
                    //Is this the character param?
                    var charParam = openXmlElementDataContext.DataContext as Param;
                    if (charParam.Type != "character")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderParamDialogue:
                    //Is this the dialogue param?
                    var dialogueParam = openXmlElementDataContext.DataContext as Param;
                    if (dialogueParam.Type != "dialogue")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderParamTransitionLeft:
                    //Is this the transition param?
                    var transitionParam = openXmlElementDataContext.DataContext as Param;
                    if (transitionParam.Type != "transitionleft")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;

                    break;
                case PlaceholderParamTransitionRight:
                    //Is this the transition param?
                    var transitionRightParam = openXmlElementDataContext.DataContext as Param;
                    // Left and right transitions are separate controls, so the row can place them
                    // in different positions in the template.
                    if (transitionRightParam.Type != "transitionright")
                        break;
                    replaceWith = (openXmlElementDataContext.DataContext as Param).Text;
                    placeHolderContentValue = (openXmlElementDataContext.DataContext as Param).Text;


                    break;

            }

            // The tag is rebuilt from the tag name and the new value through GetFullTagValue; with
            // an empty value the original tag is kept.
            if (!string.IsNullOrEmpty(replaceWith))
            {
                SetTagValue(openXmlElementDataContext.Element as SdtElement, GetFullTagValue(tag, replaceWith));
            }
            // Content is set only for a non-empty value; otherwise the whole content control is
            // removed, which drops unused typed controls from param rows and empty optional fields
            // such as SectionName.
            if (!string.IsNullOrEmpty(placeHolderContentValue))
            {
                SetContentOfContentControl(openXmlElementDataContext.Element as SdtElement, placeHolderContentValue);

            }
            else
            {
                var sdtElement = openXmlElementDataContext.Element as SdtElement;
                sdtElement.Remove();
            }


        }
        // "Recursive placeholder"
        protected override void RecursivePlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext)
        {

            // A section list that is null arrives here as a null data context, for example Actors
            // missing from the JSON, and the early return leaves the template control in the
            // output.
            if (openXmlElementDataContext == null || openXmlElementDataContext.Element == null ||
                openXmlElementDataContext.DataContext == null)
                return;


            string tag = string.Empty, fieldValue = string.Empty;

            GetTagValue(openXmlElementDataContext.Element as SdtElement, out tag, out fieldValue);

            switch (tag)
            {
                // The same template element is handed over for every actor, and it is removed only
                // after the loop, so it stays available until the last item has been processed. An
                // empty list removes the template and adds nothing.
                case PlaceholderActor:
                    //Loop through each actor:
                    foreach (Actor actor in (openXmlElementDataContext.DataContext as List<Actor>))
                    {
                        var childDataContext =
                            new OpenXmlElementDataContext();
                        childDataContext.Element = openXmlElementDataContext.Element;
                        childDataContext.DataContext = actor;
                        CloneElementAndSetContentInPlaceholders(childDataContext);
                    }
                    openXmlElementDataContext.Element.Remove();
                    break;
                // Each scene copy gets the Scene as its data context, which is what lets the
                // nested ParamScene template and the SceneTitle, SectionName and SceneNumber
                // fields inside it read that scene.
                case PlaceholderScene:
                    //Loop through each scene:
                    foreach (Scene scene in (openXmlElementDataContext.DataContext as List<Scene>))
                    {
                        var childDataContext =
                            new OpenXmlElementDataContext();
                        childDataContext.Element = openXmlElementDataContext.Element;
                        childDataContext.DataContext = scene;
                        CloneElementAndSetContentInPlaceholders(childDataContext);
                    }
                    openXmlElementDataContext.Element.Remove();
                    break;
                case PlaceholderParamSummary:
                    // A summary without params just drops its template row.
                    if ((openXmlElementDataContext.DataContext as Summary).Params != null)
                        foreach (Param param in (openXmlElementDataContext.DataContext as Summary).Params)
                        {
                            var childDataContext =
                                new OpenXmlElementDataContext();
                            childDataContext.Element = openXmlElementDataContext.Element;
                            childDataContext.DataContext = param;
                            CloneElementAndSetContentInPlaceholders(childDataContext);
                        }
                    // Removed whether or not any params existed, so no unfilled template row
                    // remains.
                    openXmlElementDataContext.Element.Remove();
                    break;
                case PlaceholderParamNote:
                    // Same pattern as the summary: null Params still removes the ParamNote
                    // template row.
                    if ((openXmlElementDataContext.DataContext as Note).Params != null)
                        foreach (Param param in (openXmlElementDataContext.DataContext as Note).Params)
                        {
                            var childDataContext =
                                new OpenXmlElementDataContext();
                            childDataContext.Element = openXmlElementDataContext.Element;
                            childDataContext.DataContext = param;
                            CloneElementAndSetContentInPlaceholders(childDataContext);
                        }
                    openXmlElementDataContext.Element.Remove();
                    break;
                // This runs inside each scene copy, so the data context is that scene; each of its
                // params produces a row whose typed controls are then filtered by the Type checks
                // in the field handler.
                case PlaceholderParamScene:
                    if ((openXmlElementDataContext.DataContext as Scene).Params != null)
                        foreach (Param param in (openXmlElementDataContext.DataContext as Scene).Params)
                        {
                            var childDataContext =
                                new OpenXmlElementDataContext();
                            childDataContext.Element = openXmlElementDataContext.Element;
                            childDataContext.DataContext = param;
                            CloneElementAndSetContentInPlaceholders(childDataContext);
                        }
                    openXmlElementDataContext.Element.Remove();
                    break;

            }

        }
        // "Container placeholder"
        protected override void ContainerPlaceholderFound(string placeholderTag, OpenXmlElementDataContext openXmlElementDataContext)
        {

            // Containers need the root Juben; with no data context the container and its contents
            // stay as in the template.
            if (openXmlElementDataContext == null || openXmlElementDataContext.Element == null ||
                openXmlElementDataContext.DataContext == null)
                return;

            string tag = string.Empty, fieldValue = string.Empty;

            GetTagValue(openXmlElementDataContext.Element as SdtElement, out tag, out fieldValue);

            switch (tag)
            {
                // Elements() yields only the direct children of the container, and each child is
                // processed with the Cover as its data context, so every cover field inside this
                // container reads from the same object.
                case PlaceholderJubenCover:
                    var jubenCover = openXmlElementDataContext.Element.Elements();
                    foreach (OpenXmlElement childOpenXmlElement in jubenCover)
                    {
                        var childDataContext = new OpenXmlElementDataContext();
                        childDataContext.Element = childOpenXmlElement;
                        childDataContext.DataContext = (openXmlElementDataContext.DataContext as Juben).Cover;
                        SetContentInPlaceholders(childDataContext);
                    }
                    break;
                // Children of the summary container receive the Summary, which both the
                // ShortSummary field and the ParamSummary template cast to.
                case PlaceholderJubenSummary:
                    var jubenSummary = openXmlElementDataContext.Element.Elements();
                    foreach (OpenXmlElement childOpenXmlElement in jubenSummary)
                    {
                        var childDataContext = new OpenXmlElementDataContext();
                        childDataContext.Element = childOpenXmlElement;
                        childDataContext.DataContext = (openXmlElementDataContext.DataContext as Juben).Summary;
                        SetContentInPlaceholders(childDataContext);
                    }

                    break;
                   // Passes the whole actor list, not one actor, so the Actor template inside this
                   // container can iterate it.
                   case PlaceholderJubenActors:
                    var jubenActors = openXmlElementDataContext.Element.Elements();
                    foreach (OpenXmlElement childOpenXmlElement in jubenActors)
                    {
                        var childDataContext = new OpenXmlElementDataContext();
                        childDataContext.Element = childOpenXmlElement;
                        childDataContext.DataContext = (openXmlElementDataContext.DataContext as Juben).Actors;
                        SetContentInPlaceholders(childDataContext);
                    }

                    break;
                   // The body container passes the full scene list, the data context the Scene
                   // template casts to List<Scene>.
                   case PlaceholderJubenBody:
                    var jubenScene = openXmlElementDataContext.Element.Elements();
                    foreach (OpenXmlElement childOpenXmlElement in jubenScene)
                    {
                        var childDataContext = new OpenXmlElementDataContext();
                        childDataContext.Element = childOpenXmlElement;
                        childDataContext.DataContext = (openXmlElementDataContext.DataContext as Juben).Scenes;
                        SetContentInPlaceholders(childDataContext);
                    }

                    break;
                   // Children receive the Note, which the ParamNote template casts to; a null Note
                   // reaches the handlers as a null context and they leave those controls
                   // unchanged.
                   case PlaceholderJubenNote:
                    var jubenNote = openXmlElementDataContext.Element.Elements();
                    foreach (OpenXmlElement childOpenXmlElement in jubenNote)
                    {
                        var childDataContext = new OpenXmlElementDataContext();
                        childDataContext.Element = childOpenXmlElement;
                        childDataContext.DataContext = (openXmlElementDataContext.DataContext as Juben).Note;
                        SetContentInPlaceholders(childDataContext);
                    }
                    break;
            }
              
        }

    }
}
