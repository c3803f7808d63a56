-- Stand-in for the Connection server's directory database (an Informix server, which cannot be
-- had here), in PostgreSQL: the views the program reads, with the columns it reads, and the csp_*
-- procedures it executes, as functions taking the parameter names it sends (plus pAuditAlias and
-- pAuditComponent), every one with a default. They do the plain insert, update or delete; creates
-- return the new id in column pobjectid. Flags are smallint. Seeded with what a fresh server holds
-- that the program reads. Loaded by ./start.

CREATE FUNCTION fn_tolower(text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT lower($1)';

CREATE TABLE tbl_location (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  displayname text, isprimary smallint NOT NULL DEFAULT 0);
CREATE FUNCTION fn_primarylocation() RETURNS text LANGUAGE sql STABLE AS
  'SELECT objectid FROM tbl_location WHERE isprimary = 1';

CREATE TABLE tbl_partition (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  name text NOT NULL, locationobjectid text DEFAULT fn_primarylocation());
CREATE TABLE tbl_searchspace (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  name text NOT NULL, locationobjectid text DEFAULT fn_primarylocation());
CREATE TABLE tbl_searchspacemember (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  searchspaceobjectid text NOT NULL REFERENCES tbl_searchspace ON DELETE CASCADE,
  partitionobjectid text NOT NULL REFERENCES tbl_partition ON DELETE CASCADE,
  sortorder integer);

CREATE TABLE tbl_scheduleset (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  displayname text, owner_locationobjectid text);
CREATE TABLE tbl_schedule (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  displayname text, owner_locationobjectid text, isholiday smallint NOT NULL DEFAULT 0);
CREATE TABLE tbl_schedulesetmembermap (
  schedulesetobjectid text NOT NULL REFERENCES tbl_scheduleset ON DELETE CASCADE,
  scheduleobjectid text NOT NULL REFERENCES tbl_schedule ON DELETE CASCADE);
CREATE TABLE tbl_scheduledetail (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  scheduleobjectid text NOT NULL REFERENCES tbl_schedule ON DELETE CASCADE,
  dialablemtgid text, directoryid text, meetingserverid text, subject text,
  startdate timestamp, enddate timestamp, starttime integer, endtime integer,
  isactivemonday smallint NOT NULL DEFAULT 0, isactivetuesday smallint NOT NULL DEFAULT 0,
  isactivewednesday smallint NOT NULL DEFAULT 0, isactivethursday smallint NOT NULL DEFAULT 0,
  isactivefriday smallint NOT NULL DEFAULT 0, isactivesaturday smallint NOT NULL DEFAULT 0,
  isactivesunday smallint NOT NULL DEFAULT 0, lastmodified timestamp DEFAULT now());

CREATE TABLE tbl_mediaswitch (objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text, displayname text);
CREATE TABLE tbl_cos (objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text, displayname text);
CREATE TABLE tbl_mailboxstore (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text, displayname text, maildatabase text);

-- Users and user templates (istemplate = 1).
CREATE TABLE tbl_globaluser (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  alias text NOT NULL, displayname text, firstname text, lastname text,
  istemplate smallint NOT NULL DEFAULT 0, templateobjectid text,
  partitionobjectid text, locationobjectid text DEFAULT fn_primarylocation(),
  mailboxstoreobjectid text, cosobjectid text, mediaswitchobjectid text,
  searchbynamesearchspaceobjectid text, searchbyextensionsearchspaceobjectid text,
  callhandlerobjectid text,
  exit_action smallint, exit_targetconversation text, exit_targethandlerobjectid text);

-- Call handlers (objecttype 3: istemplate/isprimary tell handler templates and users' primary
-- handlers apart), interview handlers (5) and directory handlers (6).
CREATE TABLE tbl_handler (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  objecttype smallint NOT NULL, displayname text,
  istemplate smallint NOT NULL DEFAULT 0, isprimary smallint NOT NULL DEFAULT 0,
  partitionobjectid text, locationobjectid text DEFAULT fn_primarylocation(),
  templateobjectid text, mediaswitchobjectid text, callsearchspaceobjectid text,
  schedulesetobjectid text, recipient_subscriberobjectid text,
  recipient_distributionlistobjectid text, voiceenabled smallint NOT NULL DEFAULT 0,
  aftermessage_action smallint, aftermessage_targetconversation text,
  aftermessage_targethandlerobjectid text);

CREATE TABLE tbl_menuentry (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  callhandlerobjectid text NOT NULL REFERENCES tbl_handler ON DELETE CASCADE,
  touchtonekey text NOT NULL, action smallint NOT NULL DEFAULT 0,
  targetconversation text, targethandlerobjectid text, locked smallint NOT NULL DEFAULT 0);
CREATE TABLE tbl_alternatecontactnumber (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  menuentryobjectid text REFERENCES tbl_menuentry ON DELETE CASCADE, transfernumber text);

-- Every call handler gets its twelve keys.
CREATE FUNCTION fn_addmenuentries() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO tbl_menuentry (callhandlerobjectid, touchtonekey)
    SELECT NEW.objectid, k FROM unnest(ARRAY['0','1','2','3','4','5','6','7','8','9','*','#']) k;
  RETURN NEW;
END $$;
CREATE TRIGGER trg_handler_menuentries AFTER INSERT ON tbl_handler
  FOR EACH ROW WHEN (NEW.objecttype = 3) EXECUTE FUNCTION fn_addmenuentries();

CREATE TABLE tbl_distributionlist (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  alias text NOT NULL, displayname text, partitionobjectid text,
  locationobjectid text DEFAULT fn_primarylocation(),
  allowcontacts smallint NOT NULL DEFAULT 0, ispublic smallint NOT NULL DEFAULT 1);
CREATE TABLE tbl_distributionlistmember (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  distributionlistobjectid text NOT NULL REFERENCES tbl_distributionlist ON DELETE CASCADE,
  memberglobaluserobjectid text NOT NULL REFERENCES tbl_globaluser ON DELETE CASCADE);

CREATE TABLE tbl_contact (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  alias text, displayname text, partitionobjectid text);

-- Extensions carry the partition of their owner.
CREATE TABLE tbl_dtmfaccessid (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  dtmfaccessid text NOT NULL, idindex smallint NOT NULL DEFAULT 0, partitionobjectid text,
  parent_globaluserobjectid text REFERENCES tbl_globaluser ON DELETE CASCADE,
  parent_handlerobjectid text REFERENCES tbl_handler ON DELETE CASCADE,
  parent_distributionlistobjectid text REFERENCES tbl_distributionlist ON DELETE CASCADE,
  parent_contactobjectid text REFERENCES tbl_contact ON DELETE CASCADE,
  parent_locationobjectid text REFERENCES tbl_location ON DELETE CASCADE);
CREATE FUNCTION fn_adddtmf(p_dtmf text, p_partition text, p_user text, p_handler text, p_list text)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO tbl_dtmfaccessid (dtmfaccessid, partitionobjectid, parent_globaluserobjectid,
    parent_handlerobjectid, parent_distributionlistobjectid)
  SELECT p_dtmf, p_partition, p_user, p_handler, p_list WHERE coalesce(p_dtmf, '') <> '';
$$;

CREATE TABLE tbl_routingrule (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  displayname text, calltype smallint, type smallint, ruleindex serial,
  searchspaceobjectid text, route_action smallint, route_targetconversation text,
  route_targethandlerobjectid text);
CREATE TABLE tbl_routingrulecondition (
  objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text,
  routingruleobjectid text NOT NULL REFERENCES tbl_routingrule ON DELETE CASCADE,
  operator smallint, parameter smallint, operandvalue text);

CREATE TABLE tbl_streamfile (filename text PRIMARY KEY, timedeleted timestamp);
CREATE TABLE tbl_role (objectid text PRIMARY KEY DEFAULT gen_random_uuid()::text, rolename text);
CREATE TABLE tbl_configuration (fullname text PRIMARY KEY, value text);
CREATE TABLE tbl_conversation (conversationname text PRIMARY KEY);

-- Views.
CREATE VIEW vw_location AS
  SELECT l.objectid, l.displayname, l.isprimary, d.dtmfaccessid FROM tbl_location l
  LEFT JOIN tbl_dtmfaccessid d ON d.parent_locationobjectid = l.objectid AND d.idindex = 0;
CREATE VIEW vw_partition AS SELECT objectid, name, locationobjectid FROM tbl_partition;
CREATE VIEW vw_searchspace AS SELECT objectid, name, locationobjectid FROM tbl_searchspace;
CREATE VIEW vw_searchspacemember AS
  SELECT objectid, searchspaceobjectid, partitionobjectid, sortorder FROM tbl_searchspacemember;
CREATE VIEW vw_scheduleset AS
  SELECT objectid, displayname, lower(displayname) AS displaynamelowercase, owner_locationobjectid
  FROM tbl_scheduleset;
CREATE VIEW vw_schedule AS
  SELECT objectid, displayname, owner_locationobjectid, isholiday FROM tbl_schedule;
CREATE VIEW vw_schedulesetmembermap AS
  SELECT schedulesetobjectid, scheduleobjectid FROM tbl_schedulesetmembermap;
CREATE VIEW vw_scheduledetail AS SELECT * FROM tbl_scheduledetail;
CREATE VIEW vw_mediaswitch AS SELECT objectid, displayname FROM tbl_mediaswitch;
CREATE VIEW vw_cos AS SELECT objectid, displayname FROM tbl_cos;
CREATE VIEW vw_mailboxstoremap AS SELECT objectid, displayname, maildatabase FROM tbl_mailboxstore;

CREATE VIEW vw_dtmfaccessid AS
  SELECT objectid, dtmfaccessid, idindex, partitionobjectid, parent_globaluserobjectid,
    parent_handlerobjectid, parent_distributionlistobjectid, parent_contactobjectid,
    parent_locationobjectid, NULL::text AS parent_subscriberobjectid
  FROM tbl_dtmfaccessid;

CREATE VIEW vw_globaluser AS
  SELECT u.*, d.dtmfaccessid FROM tbl_globaluser u
  LEFT JOIN tbl_dtmfaccessid d ON d.parent_globaluserobjectid = u.objectid AND d.idindex = 0;
CREATE VIEW vw_subscriber AS SELECT * FROM vw_globaluser WHERE istemplate = 0;
CREATE VIEW vw_subscribertemplate AS SELECT * FROM vw_globaluser WHERE istemplate = 1;
CREATE VIEW vw_alias AS
  SELECT alias, objectid AS object_globaluserobjectid, NULL::text AS object_contactobjectid
  FROM tbl_globaluser
  UNION ALL SELECT alias, NULL, objectid FROM tbl_contact;

CREATE VIEW vw_handler AS
  SELECT h.*, d.dtmfaccessid FROM tbl_handler h
  LEFT JOIN tbl_dtmfaccessid d ON d.parent_handlerobjectid = h.objectid AND d.idindex = 0;
CREATE VIEW vw_callhandler AS SELECT * FROM vw_handler WHERE objecttype = 3 AND istemplate = 0;
CREATE VIEW vw_callhandlernonprimary AS SELECT * FROM vw_callhandler WHERE isprimary = 0;
CREATE VIEW vw_callhandlertemplate AS
  SELECT * FROM vw_handler WHERE objecttype = 3 AND istemplate = 1 AND isprimary = 0;
CREATE VIEW vw_interviewhandler AS SELECT * FROM vw_handler WHERE objecttype = 5;
CREATE VIEW vw_directoryhandler AS SELECT * FROM vw_handler WHERE objecttype = 6;
CREATE VIEW vw_menuentry AS SELECT * FROM tbl_menuentry;
CREATE VIEW vw_alternatecontactnumber AS
  SELECT objectid, menuentryobjectid, transfernumber FROM tbl_alternatecontactnumber;

CREATE VIEW vw_distributionlist AS
  SELECT l.*, d.dtmfaccessid FROM tbl_distributionlist l
  LEFT JOIN tbl_dtmfaccessid d ON d.parent_distributionlistobjectid = l.objectid AND d.idindex = 0;
CREATE VIEW vw_distributionlistmember AS
  SELECT objectid, distributionlistobjectid, memberglobaluserobjectid FROM tbl_distributionlistmember;
CREATE VIEW vw_contact AS
  SELECT c.*, d.dtmfaccessid FROM tbl_contact c
  LEFT JOIN tbl_dtmfaccessid d ON d.parent_contactobjectid = c.objectid AND d.idindex = 0;

CREATE VIEW vw_routingrule AS SELECT * FROM tbl_routingrule;
CREATE VIEW vw_routingrulecondition AS SELECT * FROM tbl_routingrulecondition;
CREATE VIEW vw_streamfile AS SELECT filename, timedeleted FROM tbl_streamfile;
CREATE VIEW vw_role AS SELECT objectid, rolename FROM tbl_role;
CREATE VIEW vw_configuration AS SELECT fullname, value FROM tbl_configuration;
CREATE VIEW vw_conversation AS SELECT conversationname FROM tbl_conversation;
-- The server's catalogue of columns; tabid is the table's own id.
CREATE VIEW syscolumns AS
  SELECT a.attname::text AS colname, c.oid::integer AS tabid, c.relname::text AS tabname
  FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid
  WHERE c.relnamespace = 'public'::regnamespace AND a.attnum > 0 AND NOT a.attisdropped;

-- Procedures: partitions, search spaces, schedules, switches.
CREATE FUNCTION csp_partitioncreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pname text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_partition (name) VALUES (pname) RETURNING objectid;
$$;
CREATE FUNCTION csp_partitiondelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_partition WHERE objectid = pobjectid';

CREATE FUNCTION csp_searchspacecreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pname text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_searchspace (name) VALUES (pname) RETURNING objectid;
$$;
CREATE FUNCTION csp_searchspacemembercreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, ppartitionobjectid text DEFAULT NULL,
  psearchspaceobjectid text DEFAULT NULL, psortorder integer DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_searchspacemember (partitionobjectid, searchspaceobjectid, sortorder)
  VALUES (ppartitionobjectid, psearchspaceobjectid, psortorder) RETURNING objectid;
$$;
CREATE FUNCTION csp_searchspacedelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_searchspace WHERE objectid = pobjectid';

CREATE FUNCTION csp_schedulesetcreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pdisplayname text DEFAULT NULL, powner_locationobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_scheduleset (displayname, owner_locationobjectid)
  VALUES (pdisplayname, powner_locationobjectid) RETURNING objectid;
$$;
CREATE FUNCTION csp_schedulecreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pdisplayname text DEFAULT NULL, powner_locationobjectid text DEFAULT NULL,
  pisholiday integer DEFAULT 0)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_schedule (displayname, owner_locationobjectid, isholiday)
  VALUES (pdisplayname, powner_locationobjectid, pisholiday) RETURNING objectid;
$$;
CREATE FUNCTION csp_schedulesetmembermapcreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pscheduleobjectid text DEFAULT NULL,
  pschedulesetobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  INSERT INTO tbl_schedulesetmembermap (scheduleobjectid, schedulesetobjectid)
  VALUES (pscheduleobjectid, pschedulesetobjectid);
$$;
CREATE FUNCTION csp_scheduledetailcreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pscheduleobjectid text DEFAULT NULL,
  pdialablemtgid text DEFAULT NULL, pdirectoryid text DEFAULT NULL, penddate timestamp DEFAULT NULL,
  pendtime integer DEFAULT NULL, pisactivefriday integer DEFAULT 0, pisactivemonday integer DEFAULT 0,
  pisactivesaturday integer DEFAULT 0, pisactivesunday integer DEFAULT 0,
  pisactivethursday integer DEFAULT 0, pisactivetuesday integer DEFAULT 0,
  pisactivewednesday integer DEFAULT 0, plastmodified timestamp DEFAULT NULL,
  pmeetingserverid text DEFAULT NULL, pstartdate timestamp DEFAULT NULL,
  pstarttime integer DEFAULT NULL, psubject text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_scheduledetail (scheduleobjectid, dialablemtgid, directoryid, enddate, endtime,
    isactivefriday, isactivemonday, isactivesaturday, isactivesunday, isactivethursday,
    isactivetuesday, isactivewednesday, lastmodified, meetingserverid, startdate, starttime, subject)
  VALUES (pscheduleobjectid, pdialablemtgid, pdirectoryid, penddate, pendtime, pisactivefriday,
    pisactivemonday, pisactivesaturday, pisactivesunday, pisactivethursday, pisactivetuesday,
    pisactivewednesday, coalesce(plastmodified, now()), pmeetingserverid, pstartdate, pstarttime,
    psubject)
  RETURNING objectid;
$$;
CREATE FUNCTION csp_schedulesetdelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_scheduleset WHERE objectid = pobjectid';
CREATE FUNCTION csp_scheduledelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_schedule WHERE objectid = pobjectid';

CREATE FUNCTION csp_mediaswitchcreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pdisplayname text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_mediaswitch (displayname) VALUES (pdisplayname) RETURNING objectid;
$$;
CREATE FUNCTION csp_mediaswitchdelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_mediaswitch WHERE objectid = pobjectid';

-- Call handler templates and call handlers.
CREATE FUNCTION csp_callhandlertemplatecreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pdisplayname text DEFAULT NULL,
  pmediaswitchobjectid text DEFAULT NULL, ppartitionobjectid text DEFAULT NULL,
  pcallsearchspaceobjectid text DEFAULT NULL, precipient_subscriberobjectid text DEFAULT NULL,
  pschedulesetobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_handler (objecttype, istemplate, displayname, mediaswitchobjectid,
    partitionobjectid, callsearchspaceobjectid, recipient_subscriberobjectid, schedulesetobjectid)
  VALUES (3, 1, pdisplayname, pmediaswitchobjectid, ppartitionobjectid, pcallsearchspaceobjectid,
    precipient_subscriberobjectid, pschedulesetobjectid)
  RETURNING objectid;
$$;
CREATE FUNCTION csp_callhandlercreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  ptemplateobjectid text DEFAULT NULL, pdisplayname text DEFAULT NULL,
  pdtmfaccessid text DEFAULT NULL, precipient_subscriberobjectid text DEFAULT NULL,
  precipient_distributionlistobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE
  t tbl_handler;
  v_id text;
BEGIN
  SELECT * INTO t FROM tbl_handler WHERE objectid = ptemplateobjectid AND istemplate = 1;
  IF NOT FOUND THEN
    RAISE EXCEPTION 'call handler template % not found', ptemplateobjectid;
  END IF;
  INSERT INTO tbl_handler (objecttype, displayname, templateobjectid, partitionobjectid,
    mediaswitchobjectid, callsearchspaceobjectid, schedulesetobjectid,
    recipient_subscriberobjectid, recipient_distributionlistobjectid, aftermessage_action,
    aftermessage_targetconversation, aftermessage_targethandlerobjectid)
  VALUES (3, pdisplayname, t.objectid, t.partitionobjectid, t.mediaswitchobjectid,
    t.callsearchspaceobjectid, t.schedulesetobjectid,
    coalesce(precipient_subscriberobjectid, t.recipient_subscriberobjectid),
    coalesce(precipient_distributionlistobjectid, t.recipient_distributionlistobjectid),
    t.aftermessage_action, t.aftermessage_targetconversation, t.aftermessage_targethandlerobjectid)
  RETURNING objectid INTO v_id;
  PERFORM fn_adddtmf(pdtmfaccessid, t.partitionobjectid, NULL, v_id, NULL);
  RETURN QUERY SELECT v_id;
END $$;

-- The three after-message procedures differ only in which kind of handler they change.
CREATE FUNCTION fn_setaftermessage(p_id text, p_istemplate integer, p_isprimary integer,
  p_action integer, p_conversation text, p_target text, p_scheduleset text)
RETURNS void LANGUAGE sql AS $$
  UPDATE tbl_handler SET aftermessage_action = coalesce(p_action, aftermessage_action),
    aftermessage_targetconversation = coalesce(p_conversation, aftermessage_targetconversation),
    aftermessage_targethandlerobjectid = coalesce(p_target, aftermessage_targethandlerobjectid),
    schedulesetobjectid = coalesce(p_scheduleset, schedulesetobjectid)
  WHERE objectid = p_id AND objecttype = 3 AND istemplate = p_istemplate
    AND (p_isprimary IS NULL OR isprimary = p_isprimary);
$$;
CREATE FUNCTION csp_callhandlermodify(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL, paftermessage_action integer DEFAULT NULL,
  paftermessage_targetconversation text DEFAULT NULL,
  paftermessage_targethandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  SELECT fn_setaftermessage(pobjectid, 0, NULL, paftermessage_action,
    paftermessage_targetconversation, paftermessage_targethandlerobjectid, NULL);
$$;
CREATE FUNCTION csp_callhandlertemplatemodify(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL,
  paftermessage_action integer DEFAULT NULL, paftermessage_targetconversation text DEFAULT NULL,
  paftermessage_targethandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  SELECT fn_setaftermessage(pobjectid, 1, 0, paftermessage_action,
    paftermessage_targetconversation, paftermessage_targethandlerobjectid, NULL);
$$;
CREATE FUNCTION csp_callhandlerprimarytemplatemodify(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL,
  pschedulesetobjectid text DEFAULT NULL, paftermessage_action integer DEFAULT NULL,
  paftermessage_targetconversation text DEFAULT NULL,
  paftermessage_targethandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  SELECT fn_setaftermessage(pobjectid, 1, 1, paftermessage_action,
    paftermessage_targetconversation, paftermessage_targethandlerobjectid, pschedulesetobjectid);
$$;
CREATE FUNCTION csp_menuentrymodify(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pcallhandlerobjectid text DEFAULT NULL, ptouchtonekey text DEFAULT NULL,
  paction integer DEFAULT NULL, ptargetconversation text DEFAULT NULL,
  ptargethandlerobjectid text DEFAULT NULL, plocked integer DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  UPDATE tbl_menuentry SET action = coalesce(paction, action),
    targetconversation = coalesce(ptargetconversation, targetconversation),
    targethandlerobjectid = coalesce(ptargethandlerobjectid, targethandlerobjectid),
    locked = coalesce(plocked, locked)
  WHERE callhandlerobjectid = pcallhandlerobjectid AND touchtonekey = ptouchtonekey;
$$;
CREATE FUNCTION csp_callhandlerdelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL, preplacementcallhandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM tbl_handler WHERE objectid = pobjectid AND objecttype = 3 AND istemplate = 0;
$$;
CREATE FUNCTION csp_callhandlertemplatedelete(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  DELETE FROM tbl_handler WHERE objectid = pobjectid AND objecttype = 3 AND istemplate = 1;
$$;

-- Interview handlers and directory handlers.
CREATE FUNCTION csp_interviewhandlercreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pdisplayname text DEFAULT NULL,
  ppartitionobjectid text DEFAULT NULL, pdtmfaccessid text DEFAULT NULL,
  precipient_subscriberobjectid text DEFAULT NULL,
  precipient_distributionlistobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE v_id text;
BEGIN
  INSERT INTO tbl_handler (objecttype, displayname, partitionobjectid,
    recipient_subscriberobjectid, recipient_distributionlistobjectid)
  VALUES (5, pdisplayname, ppartitionobjectid, precipient_subscriberobjectid,
    precipient_distributionlistobjectid)
  RETURNING objectid INTO v_id;
  PERFORM fn_adddtmf(pdtmfaccessid, ppartitionobjectid, NULL, v_id, NULL);
  RETURN QUERY SELECT v_id;
END $$;
CREATE FUNCTION csp_interviewhandlerdelete(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL,
  preplacementinterviewhandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_handler WHERE objectid = pobjectid AND objecttype = 5';

CREATE FUNCTION csp_directoryhandlercreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pdisplayname text DEFAULT NULL,
  pvoiceenabled integer DEFAULT 0, ppartitionobjectid text DEFAULT NULL,
  pdtmfaccessid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE v_id text;
BEGIN
  INSERT INTO tbl_handler (objecttype, displayname, voiceenabled, partitionobjectid)
  VALUES (6, pdisplayname, pvoiceenabled, ppartitionobjectid)
  RETURNING objectid INTO v_id;
  PERFORM fn_adddtmf(pdtmfaccessid, ppartitionobjectid, NULL, v_id, NULL);
  RETURN QUERY SELECT v_id;
END $$;
CREATE FUNCTION csp_directoryhandlerdelete(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL,
  preplacementdirectoryhandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_handler WHERE objectid = pobjectid AND objecttype = 6';

-- User templates and users, each with its primary call handler (template).
CREATE FUNCTION csp_subscribertemplatecreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pdisplayname text DEFAULT NULL, palias text DEFAULT NULL,
  ppartitionobjectid text DEFAULT NULL, pmediaswitchobjectid text DEFAULT NULL,
  pmailboxstoreobjectid text DEFAULT NULL, psearchbynamesearchspaceobjectid text DEFAULT NULL,
  psearchbyextensionsearchspaceobjectid text DEFAULT NULL, pcosobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE
  v_id text := gen_random_uuid()::text;
  v_handler text;
BEGIN
  INSERT INTO tbl_handler (objecttype, istemplate, isprimary, displayname, partitionobjectid,
    mediaswitchobjectid, callsearchspaceobjectid)
  VALUES (3, 1, 1, pdisplayname, ppartitionobjectid, pmediaswitchobjectid,
    psearchbyextensionsearchspaceobjectid)
  RETURNING objectid INTO v_handler;
  INSERT INTO tbl_globaluser (objectid, istemplate, displayname, alias, partitionobjectid,
    mediaswitchobjectid, mailboxstoreobjectid, searchbynamesearchspaceobjectid,
    searchbyextensionsearchspaceobjectid, cosobjectid, callhandlerobjectid)
  VALUES (v_id, 1, pdisplayname, palias, ppartitionobjectid, pmediaswitchobjectid,
    pmailboxstoreobjectid, psearchbynamesearchspaceobjectid, psearchbyextensionsearchspaceobjectid,
    pcosobjectid, v_handler);
  RETURN QUERY SELECT v_id;
END $$;
CREATE FUNCTION csp_subscribercreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pdisplayname text DEFAULT NULL, palias text DEFAULT NULL, ptemplateobjectid text DEFAULT NULL,
  pdtmfaccessid text DEFAULT NULL, pfirstname text DEFAULT NULL, plastname text DEFAULT NULL,
  pmailboxstoreobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE
  t tbl_globaluser;
  th tbl_handler;
  v_id text := gen_random_uuid()::text;
  v_handler text;
BEGIN
  SELECT * INTO t FROM tbl_globaluser WHERE objectid = ptemplateobjectid AND istemplate = 1;
  IF NOT FOUND THEN
    RAISE EXCEPTION 'user template % not found', ptemplateobjectid;
  END IF;
  SELECT * INTO th FROM tbl_handler WHERE objectid = t.callhandlerobjectid;
  INSERT INTO tbl_handler (objecttype, isprimary, displayname, partitionobjectid,
    mediaswitchobjectid, callsearchspaceobjectid, schedulesetobjectid,
    recipient_subscriberobjectid, aftermessage_action, aftermessage_targetconversation,
    aftermessage_targethandlerobjectid)
  VALUES (3, 1, pdisplayname, t.partitionobjectid, t.mediaswitchobjectid,
    th.callsearchspaceobjectid, th.schedulesetobjectid, v_id, th.aftermessage_action,
    th.aftermessage_targetconversation, th.aftermessage_targethandlerobjectid)
  RETURNING objectid INTO v_handler;
  INSERT INTO tbl_globaluser (objectid, displayname, alias, firstname, lastname, templateobjectid,
    partitionobjectid, mediaswitchobjectid, mailboxstoreobjectid, searchbynamesearchspaceobjectid,
    searchbyextensionsearchspaceobjectid, cosobjectid, callhandlerobjectid, exit_action,
    exit_targetconversation, exit_targethandlerobjectid)
  VALUES (v_id, pdisplayname, palias, pfirstname, plastname, t.objectid, t.partitionobjectid,
    t.mediaswitchobjectid, coalesce(pmailboxstoreobjectid, t.mailboxstoreobjectid),
    t.searchbynamesearchspaceobjectid, t.searchbyextensionsearchspaceobjectid, t.cosobjectid,
    v_handler, t.exit_action, t.exit_targetconversation, t.exit_targethandlerobjectid);
  PERFORM fn_adddtmf(pdtmfaccessid, t.partitionobjectid, v_id, NULL, NULL);
  RETURN QUERY SELECT v_id;
END $$;
CREATE FUNCTION fn_setexit(p_id text, p_istemplate integer, p_action integer, p_conversation text,
  p_target text)
RETURNS void LANGUAGE sql AS $$
  UPDATE tbl_globaluser SET exit_action = coalesce(p_action, exit_action),
    exit_targetconversation = coalesce(p_conversation, exit_targetconversation),
    exit_targethandlerobjectid = coalesce(p_target, exit_targethandlerobjectid)
  WHERE objectid = p_id AND istemplate = p_istemplate;
$$;
CREATE FUNCTION csp_subscribermodify(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL, pexit_action integer DEFAULT NULL,
  pexit_targetconversation text DEFAULT NULL, pexit_targethandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  SELECT fn_setexit(pobjectid, 0, pexit_action, pexit_targetconversation,
    pexit_targethandlerobjectid);
$$;
CREATE FUNCTION csp_subscribertemplatemodify(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL,
  pexit_action integer DEFAULT NULL, pexit_targetconversation text DEFAULT NULL,
  pexit_targethandlerobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS $$
  SELECT fn_setexit(pobjectid, 1, pexit_action, pexit_targetconversation,
    pexit_targethandlerobjectid);
$$;
-- Removing a user or a user template removes its primary call handler too.
CREATE FUNCTION fn_deleteuser(p_id text, p_istemplate integer) RETURNS void LANGUAGE sql AS $$
  DELETE FROM tbl_handler WHERE isprimary = 1 AND objectid IN
    (SELECT callhandlerobjectid FROM tbl_globaluser WHERE objectid = p_id AND istemplate = p_istemplate);
  DELETE FROM tbl_globaluser WHERE objectid = p_id AND istemplate = p_istemplate;
$$;
CREATE FUNCTION csp_subscriberdelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL, preplacementsubscriberobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'SELECT fn_deleteuser(pobjectid, 0)';
CREATE FUNCTION csp_subscribertemplatedelete(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'SELECT fn_deleteuser(pobjectid, 1)';

-- Distribution lists.
CREATE FUNCTION csp_distributionlistcreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, ppartitionobjectid text DEFAULT NULL,
  pdisplayname text DEFAULT NULL, palias text DEFAULT NULL, pdtmfaccessid text DEFAULT NULL,
  pallowcontacts integer DEFAULT 0, pispublic integer DEFAULT 1)
RETURNS TABLE (pobjectid text) LANGUAGE plpgsql AS $$
DECLARE v_id text;
BEGIN
  INSERT INTO tbl_distributionlist (partitionobjectid, displayname, alias, allowcontacts, ispublic)
  VALUES (ppartitionobjectid, pdisplayname, palias, pallowcontacts, pispublic)
  RETURNING objectid INTO v_id;
  PERFORM fn_adddtmf(pdtmfaccessid, ppartitionobjectid, NULL, NULL, v_id);
  RETURN QUERY SELECT v_id;
END $$;
CREATE FUNCTION csp_distributionlistmembercreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pdistributionlistobjectid text DEFAULT NULL,
  pmemberglobaluserobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_distributionlistmember (distributionlistobjectid, memberglobaluserobjectid)
  VALUES (pdistributionlistobjectid, pmemberglobaluserobjectid) RETURNING objectid;
$$;
CREATE FUNCTION csp_distributionlistdelete(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_distributionlist WHERE objectid = pobjectid';

-- Routing rules.
CREATE FUNCTION csp_routingrulecreate(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pdisplayname text DEFAULT NULL, pcalltype integer DEFAULT NULL, ptype integer DEFAULT NULL,
  psearchspaceobjectid text DEFAULT NULL, proute_action integer DEFAULT NULL,
  proute_targetconversation text DEFAULT NULL, proute_targethandlerobjectid text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_routingrule (displayname, calltype, type, searchspaceobjectid, route_action,
    route_targetconversation, route_targethandlerobjectid)
  VALUES (pdisplayname, pcalltype, ptype, psearchspaceobjectid, proute_action,
    proute_targetconversation, proute_targethandlerobjectid)
  RETURNING objectid;
$$;
CREATE FUNCTION csp_routingruleconditioncreate(pauditalias text DEFAULT NULL,
  pauditcomponent text DEFAULT NULL, proutingruleobjectid text DEFAULT NULL,
  poperator integer DEFAULT NULL, pparameter integer DEFAULT NULL, poperandvalue text DEFAULT NULL)
RETURNS TABLE (pobjectid text) LANGUAGE sql AS $$
  INSERT INTO tbl_routingrulecondition (routingruleobjectid, operator, parameter, operandvalue)
  VALUES (proutingruleobjectid, poperator, pparameter, poperandvalue) RETURNING objectid;
$$;
CREATE FUNCTION csp_routingruledelete(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL,
  pobjectid text DEFAULT NULL)
RETURNS void LANGUAGE sql AS 'DELETE FROM tbl_routingrule WHERE objectid = pobjectid';

-- A new, empty stream file for a recording; its name comes back.
CREATE FUNCTION csp_allocatevoicefile(pauditalias text DEFAULT NULL, pauditcomponent text DEFAULT NULL)
RETURNS TABLE (pfilename text) LANGUAGE sql AS $$
  INSERT INTO tbl_streamfile (filename) VALUES (gen_random_uuid()::text || '.wav') RETURNING filename;
$$;

-- What a fresh server holds.
INSERT INTO tbl_location (displayname, isprimary) VALUES ('Local server', 1);
INSERT INTO tbl_cos (displayname) VALUES ('Voice Mail User COS'), ('System');
INSERT INTO tbl_mailboxstore (displayname, maildatabase) VALUES ('Mailbox Store 1', 'MailboxDb1');
INSERT INTO tbl_role (rolename) VALUES ('System Administrator'), ('Greeting Administrator');
INSERT INTO tbl_configuration (fullname, value) VALUES
  ('System.Conversations.DefaultPartitionName', 'Local Partition'),
  ('System.Messaging.MaxMessageLength', '300');
INSERT INTO tbl_conversation (conversationname) VALUES ('AD'), ('BroadcastMessageAdministrator'),
  ('ConvHotelCheckedOut'), ('ConvCvmMboxReset'), ('EasySignIn'), ('GreetingsAdministrator'),
  ('PHGreeting'), ('PHInterview'), ('PHTransfer'), ('SubSignIn'), ('SubSysTransfer'),
  ('SystemTransfer'), ('TransferAltContactNumber');
WITH s AS (INSERT INTO tbl_schedule (displayname, owner_locationobjectid)
             VALUES ('Weekdays', fn_primarylocation()) RETURNING objectid),
     ss AS (INSERT INTO tbl_scheduleset (displayname, owner_locationobjectid)
              VALUES ('Weekdays', fn_primarylocation()) RETURNING objectid),
     m AS (INSERT INTO tbl_schedulesetmembermap SELECT ss.objectid, s.objectid FROM s, ss)
INSERT INTO tbl_scheduledetail (scheduleobjectid, subject, starttime, endtime, isactivemonday,
  isactivetuesday, isactivewednesday, isactivethursday, isactivefriday)
SELECT objectid, 'Weekdays', 480, 1020, 1, 1, 1, 1, 1 FROM s;
