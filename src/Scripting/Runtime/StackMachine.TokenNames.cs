/*
 * Turns a numeric token code into a readable name for parse messages by trying two lookups in a
 * fixed order. GetMessageName, an instance method, checks its own table first and, for two codes,
 * reads the value of the token held in tokenSource. Any code it does not handle is passed to the
 * static GetDefaultMessageName. That method has a larger table of StringTable indices, and for
 * codes in neither table it reads DefaultMessageNames at the code itself. Neither method stores
 * anything; the only shared state they read is tokenSource and DefaultMessageNames.
 */
using System.Runtime.CompilerServices;
using Dynamic.Conversion;
using Messages;
using Hashing;

namespace Scripting.Runtime {
    internal partial class StackMachine {
        /// <summary>
        /// NoInlining stops the JIT from folding this method into its callers, so it always runs as
        /// its own call. It reads tokenSource, so it needs an instance, unlike the static fallback
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMessageName(int a) {
            // Each label returns at once, so this switch settles a code outright, and a code
            // listed here never reaches GetDefaultMessageName even where that method has its own
            // case for it. C# rejects a repeated case label, so a code can appear only once in
            // each switch, and label order has no effect on the result.
            switch (a) {
                // Codes 265 through 338 in this group each get a name of their own here.
                // GetDefaultMessageName maps all sixteen of them to one shared entry, 30920, which
                // a direct call to that method would return instead.
                case 265:
                    return StringTable.GetString(41642);
                case 267:
                    return StringTable.GetString(41490);
                case 270:
                    return StringTable.GetString(41654);
                case 275:
                    return StringTable.GetString(41624);
                case 280:
                    return StringTable.GetString(41608);
                case 289:
                    return StringTable.GetString(41594);
                case 296:
                    return StringTable.GetString(41530);
                case 301:
                    return StringTable.GetString(41540);
                case 305:
                    return StringTable.GetString(41682);
                case 317:
                    return StringTable.GetString(41502);
                case 319:
                    return StringTable.GetString(41516);
                case 323:
                    return StringTable.GetString(41666);
                case 331:
                    return StringTable.GetString(41568);
                case 332:
                    return StringTable.GetString(41580);
                case 335:
                    return StringTable.GetString(41552);
                case 338:
                    return StringTable.GetString(41698);
                // Codes 384 to 419 follow the same pattern: each has its own entry here, while the
                // fallback gives every one of them the single entry 62406. Codes 387, 396 and 397
                // lie inside this range but are not listed, so they go on to the fallback and get
                // 62430, 62436 and 62442.
                case 384:
                    return StringTable.GetString(23840);
                // The two labels share one return, so 385 and 439 produce the same text; 439 is
                // the only code outside 384 to 419 handled in this block.
                case 385:
                case 439:
                    return StringTable.GetString(42452);
                case 386:
                    return StringTable.GetString(42458);
                // Entries 520 and 534 are also what GetDefaultMessageName returns for 420 and 427,
                // and for 422, so 388 and 420 print the same name.
                case 388:
                    return StringTable.GetString(520);
                case 389:
                    return StringTable.GetString(534);
                case 390:
                    return StringTable.GetString(42524);
                case 391:
                    return StringTable.GetString(42530);
                case 392:
                    return StringTable.GetString(42512);
                case 393:
                    return StringTable.GetString(42518);
                case 394:
                    return StringTable.GetString(1612);
                case 395:
                    return StringTable.GetString(42536);
                case 398:
                    return StringTable.GetString(42470);
                case 399:
                    return StringTable.GetString(42478);
                case 400:
                    return StringTable.GetString(42542);
                case 401:
                    return StringTable.GetString(42550);
                case 402:
                    return StringTable.GetString(42582);
                case 403:
                    return StringTable.GetString(42574);
                case 404:
                    return StringTable.GetString(42558);
                case 405:
                    return StringTable.GetString(42566);
                case 406:
                    return StringTable.GetString(61238);
                case 407:
                    return StringTable.GetString(61246);
                case 408:
                    return StringTable.GetString(61270);
                case 409:
                    return StringTable.GetString(61278);
                case 410:
                    return StringTable.GetString(61286);
                case 411:
                    return StringTable.GetString(61294);
                case 412:
                    return StringTable.GetString(61302);
                case 413:
                    return StringTable.GetString(61310);
                case 414:
                    return StringTable.GetString(61320);
                case 415:
                    return StringTable.GetString(61330);
                case 416:
                    return StringTable.GetString(61338);
                case 417:
                    return StringTable.GetString(61346);
                case 418:
                    return StringTable.GetString(61254);
                case 419:
                    return StringTable.GetString(61262);
                // For 423 the name is the token's value, not a fixed string. tokenSource.Value
                // must hold a ValueNode when this code is asked for, or the cast throws
                // InvalidCastException. The text is whatever GetValue returns, turned into a
                // string by its ToString.
                case 423:
                    return ((ValueNode)tokenSource.Value).GetValue().ToString();
                // For 424 tokenSource.Value must be an ArgumentSpec, and its Value string is
                // returned as it is, with no table lookup. Like 423, the result depends on what
                // tokenSource holds at the moment of the call.
                case 424:
                    return ((ArgumentSpec)tokenSource.Value).Value;
            }
            // Reached for every code the switch above leaves out, including 421 and 436. Neither
            // switch lists those two, so they end at DefaultMessageNames.
            return GetDefaultMessageName(a);
        }
        /// <summary>
        /// Static and needs no token: every name here comes from a fixed StringTable index or from
        /// DefaultMessageNames, so the same code always makes the same lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetDefaultMessageName(int a) {
            // Labels in this switch are not in numeric order, and several codes share one return,
            // such as 276 with 277 and 285 with 359; only which labels are present matters, not
            // their position.
            switch (a) {
                case 261:
                    return StringTable.GetString(61354);
                case 262:
                    return StringTable.GetString(61374);
                case 263:
                    return StringTable.GetString(61382);
                case 363:
                    return StringTable.GetString(15884);
                case 264:
                    return StringTable.GetString(61392);
                case 266:
                    return StringTable.GetString(61404);
                case 268:
                    return StringTable.GetString(61418);
                case 269:
                    return StringTable.GetString(61430);
                case 271:
                    return StringTable.GetString(61444);
                case 272:
                    return StringTable.GetString(40896);
                case 273:
                    return StringTable.GetString(61462);
                case 274:
                    return StringTable.GetString(61476);
                case 276:
                case 277:
                    return StringTable.GetString(61496);
                case 278:
                    return StringTable.GetString(40876);
                case 279:
                    return StringTable.GetString(61514);
                case 281:
                    return StringTable.GetString(61522);
                case 282:
                    return StringTable.GetString(40864);
                case 283:
                    return StringTable.GetString(44520);
                case 284:
                    return StringTable.GetString(61534);
                case 285:
                case 359:
                    return StringTable.GetString(61554);
                case 286:
                    return StringTable.GetString(42498);
                case 287:
                    return StringTable.GetString(61570);
                case 288:
                    return StringTable.GetString(61588);
                case 290:
                    return StringTable.GetString(61602);
                case 291:
                    return StringTable.GetString(61612);
                case 292:
                    return StringTable.GetString(61630);
                case 293:
                    return StringTable.GetString(61642);
                case 294:
                    return StringTable.GetString(61650);
                case 295:
                    return StringTable.GetString(61670);
                case 297:
                    return StringTable.GetString(40910);
                case 298:
                    return StringTable.GetString(40970);
                case 299:
                    return StringTable.GetString(61678);
                case 300:
                    return StringTable.GetString(61686);
                case 302:
                    return StringTable.GetString(61698);
                case 303:
                    return StringTable.GetString(61720);
                case 304:
                    return StringTable.GetString(1300);
                case 306:
                    return StringTable.GetString(61730);
                case 307:
                    return StringTable.GetString(49542);
                case 308:
                    return StringTable.GetString(61750);
                case 309:
                    return StringTable.GetString(61770);
                case 310:
                    return StringTable.GetString(480);
                case 311:
                    return StringTable.GetString(40948);
                case 312:
                    return StringTable.GetString(498);
                case 313:
                    return StringTable.GetString(61786);
                // 431, 314 and 432 all map to entry 49532, so three codes far apart in number
                // print one name.
                case 431:
                case 314:
                case 432:
                    return StringTable.GetString(49532);
                case 315:
                    return StringTable.GetString(19036);
                case 316:
                    return StringTable.GetString(61806);
                case 318:
                    return StringTable.GetString(61822);
                case 320:
                    return StringTable.GetString(61838);
                case 321:
                    return StringTable.GetString(61854);
                case 322:
                    return StringTable.GetString(61878);
                case 324:
                    return StringTable.GetString(40932);
                case 325:
                    return StringTable.GetString(61894);
                case 326:
                    return StringTable.GetString(3910);
                case 369:
                case 327:
                    return StringTable.GetString(61910);
                case 328:
                    return StringTable.GetString(42486);
                case 329:
                    return StringTable.GetString(61924);
                case 330:
                    return StringTable.GetString(61934);
                case 333:
                    return StringTable.GetString(61950);
                case 334:
                    return StringTable.GetString(61972);
                case 336:
                    return StringTable.GetString(61988);
                case 337:
                    return StringTable.GetString(62002);
                case 339:
                    return StringTable.GetString(62020);
                case 340:
                    return StringTable.GetString(62040);
                case 341:
                    return StringTable.GetString(62054);
                case 342:
                    return StringTable.GetString(27174);
                case 360:
                    return StringTable.GetString(62068);
                case 361:
                    return StringTable.GetString(62092);
                case 362:
                    return StringTable.GetString(62114);
                case 343:
                    return StringTable.GetString(62136);
                case 344:
                    return StringTable.GetString(62154);
                case 345:
                case 346:
                    return StringTable.GetString(62162);
                case 347:
                    return StringTable.GetString(62174);
                case 348:
                    return StringTable.GetString(62186);
                case 349:
                    return StringTable.GetString(62194);
                case 350:
                    return StringTable.GetString(62210);
                case 351:
                    return StringTable.GetString(62226);
                case 352:
                    return StringTable.GetString(62240);
                case 353:
                    return StringTable.GetString(62248);
                case 354:
                    return StringTable.GetString(62258);
                case 355:
                    return StringTable.GetString(62276);
                case 356:
                    return StringTable.GetString(62298);
                case 357:
                    return StringTable.GetString(62322);
                case 370:
                    return StringTable.GetString(62334);
                case 371:
                    return StringTable.GetString(62344);
                case 373:
                    return StringTable.GetString(6660);
                case 374:
                    return StringTable.GetString(40336);
                case 429:
                case 375:
                    return StringTable.GetString(62354);
                case 376:
                    return StringTable.GetString(40466);
                // Four codes, 425, 426, 430 and 377, share entry 540; adding another label to this
                // group is enough to give that code the same name.
                case 425:
                case 426:
                case 430:
                case 377:
                    return StringTable.GetString(540);
                case 378:
                    return StringTable.GetString(560);
                case 379:
                    return StringTable.GetString(25006);
                case 380:
                    return StringTable.GetString(40330);
                case 428:
                    return StringTable.GetString(62360);
                case 381:
                    return StringTable.GetString(62380);
                case 382:
                    return StringTable.GetString(40290);
                case 383:
                    return StringTable.GetString(42464);
                case 366:
                    return StringTable.GetString(62386);
                // 368 and 374 both use entry 40336, through separate labels rather than one shared
                // return.
                case 368:
                    return StringTable.GetString(40336);
                case 367:
                    return StringTable.GetString(62398);
                // Every code from 384 to 419 that GetMessageName handles, plus 439 and 365, gets
                // entry 62406 here. When the call comes through GetMessageName, only 365 ever
                // lands on this return, because the others have already been returned with their
                // own names.
                case 384:
                case 385:
                case 386:
                case 388:
                case 439:
                case 389:
                case 390:
                case 391:
                case 392:
                case 393:
                case 394:
                case 395:
                case 398:
                case 399:
                case 400:
                case 401:
                case 402:
                case 403:
                case 404:
                case 405:
                case 406:
                case 407:
                case 418:
                case 419:
                case 408:
                case 409:
                case 410:
                case 411:
                case 412:
                case 413:
                case 414:
                case 415:
                case 416:
                case 417:
                case 365:
                    return StringTable.GetString(62406);
                // The sixteen codes that GetMessageName names one by one share entry 30920 here;
                // as with the group above, only a direct call to this method returns it for them.
                case 265:
                case 267:
                case 270:
                case 275:
                case 280:
                case 289:
                case 296:
                case 301:
                case 305:
                case 317:
                case 319:
                case 323:
                case 331:
                case 332:
                case 335:
                case 338:
                    return StringTable.GetString(30920);
                case 387:
                    return StringTable.GetString(62430);
                case 420:
                case 427:
                    return StringTable.GetString(520);
                case 422:
                    return StringTable.GetString(534);
                case 358:
                case 396:
                    return StringTable.GetString(62436);
                case 397:
                    return StringTable.GetString(62442);
                // Here 423 and 424 get fixed entries, 51178 and 61072 (the second shared with
                // 364), in place of the token values GetMessageName returns for them, so a direct
                // call never touches tokenSource.
                case 423:
                    return StringTable.GetString(51178);
                case 364:
                case 424:
                    return StringTable.GetString(61072);
                case 257:
                    return StringTable.GetString(62450);
                // Codes 258 to 260, 372, 433 to 435, 437 and 438 share entry 61180. 436 lies
                // between them but is not listed, so it falls through to DefaultMessageNames.
                case 258:
                case 259:
                case 260:
                case 372:
                case 433:
                case 434:
                case 435:
                case 437:
                case 438:
                    return StringTable.GetString(61180);
            }
            // Any code in neither switch is used directly as the index into DefaultMessageNames,
            // so 421 returns DefaultMessageNames[421]. Codes below 257, such as 0 or a negative
            // value, also land here, and the result depends entirely on what DefaultMessageNames
            // holds at that position.
            return DefaultMessageNames[a];
        }
    }
}
